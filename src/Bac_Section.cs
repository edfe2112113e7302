/*
 * Bac section with a numeric id and French and Arabic names; Objets.LesBacs lists them.
 */
namespace SOLDETRO;

public struct Bac_Section
{
    public int id;
    public string Nom_fr;
    public string Nom_ar;

    public Bac_Section(int id, string Nom_fr, string Nom_ar)
    {
        this.id = id;
        this.Nom_fr = Nom_fr;
        this.Nom_ar = Nom_ar;
    }
}
