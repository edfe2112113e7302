/*
 * Sex values: Masculin is 0 and Feminin is 1, by declaration order.
 */
namespace SOLDETRO;
public enum LeSexe
{
   Masculin,
   Feminin
    
}
