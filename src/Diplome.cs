/*
 * A diploma with an id and its names in Arabic and French.
 */
namespace SOLDETRO;
public struct Diplome
{
     public int id;
     public string Nom_ar;
     public string Nom_fr;
}
