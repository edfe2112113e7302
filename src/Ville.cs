/*
 * Place record with a numeric id and French and Arabic names; Objets.Gouvernorats builds its
 * instances.
 */
namespace SOLDETRO;

public struct Ville
{
    public int id;
    public string Nom_fr;
    public string Nom_ar;

    public Ville(int id, string Nom_fr, string Nom_ar)
    {
        this.id = id;
        this.Nom_fr = Nom_fr;
        this.Nom_ar = Nom_ar;
    }
}
