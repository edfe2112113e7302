/*
 * Parent relationship kinds numbered 1 to 3: Pere, Mere and Autre.
 */
namespace SOLDETRO;
public enum LienParent
{
    Pere=1,
    Mere=2,
    Autre=3
}
