/*
 * Entry states Saisi, Modif and Valide, numbered 1 to 3.
 */
namespace SOLDETRO;
public enum TypeSaisie
{
    Saisi = 1,
    Modif,
    Valide
}
