/*
 * Specialite record pairing a numeric id with domaine and Sous_domaine strings, set by its
 * constructor.
 */
namespace SOLDETRO;

public struct Specialite
{
    public int id;
    public string domaine;
    public string Sous_domaine;

    public Specialite(int id, string domaine, string Sous_domaine)
    {
        this.id = id;
        this.domaine = domaine;
        this.Sous_domaine = Sous_domaine;
    }
}
