/*
 * Contract kinds: Docteur is 1 and Doctorant is 2.
 */
namespace SOLDETRO;
public enum Type_COntrat
{
    Docteur=1,
    Doctorant=2,

}
