/*
 * A subject's principal and Controle averages and credits, all stored as strings.
 */
namespace SOLDETRO;
public struct Moyenne
{
   public string Matiere_id;
   public string Moyenne_principale;
   public string Moyenne_Controle;
   public string Credits_principale;
   public string Credits_Controle; 
}
