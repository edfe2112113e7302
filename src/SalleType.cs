/*
 * Room kinds, from Salle_Cours at 0 to Salle_Conf at 5.
 */
namespace SOLDETRO;
public enum SalleType
{
    Salle_Cours ,
    Salle_TD ,
    Labo_TP ,
    Labo_Langues ,
    Salle_Reunion ,
    Salle_Conf 
}
