/*
 * Baccalaureate mentions, ranked from Passable at 1 up to Excellent at 5.
 */
namespace SOLDETRO;
public enum Bac_Mention
{
   Excellent=5,
   Tres_Bien=4,
   Bien=3,
   Assez_Bien=2,
   Passable=1 
    
}
