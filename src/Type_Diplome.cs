/*
 * Diploma kinds numbered 0 to 5 in declaration order.
 */
namespace SOLDETRO;
using Microsoft.Maui.Graphics;
public enum Type_Diplome
{
   Licence_Appliquee,
   Licence_Fondamentale,
   Mastere_Professionnel,
   Mastere_Recherche,
   Doctorat,
   Licence_Unifiee
}
