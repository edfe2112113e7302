/*
 * A teacher contract: its type, its duration, the academic year and its start and end dates.
 */
namespace SOLDETRO;
public struct Contrat
{
 public int Prof_Id;
 public Type_COntrat  Type_Contrat;
 public Duree_Contrat Duree_Contrat;
 public int Annee_Univ;
 public DateTime Date_from;
 public DateTime Date_to;
}
