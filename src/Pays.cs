/*
 * Country record holding a numeric id, two names and Nat_fr, all assigned together by the
 * constructor.
 */
namespace SOLDETRO;

public struct Pays
{
    public int id;
    public string Nom_fr;
    public string Nom_ar;
    public string Nat_fr;

    public Pays(int id, string Nom_fr, string Nom_ar, string Nat_fr)
    {
        this.id = id;
        this.Nom_fr = Nom_fr;
        this.Nom_ar = Nom_ar;
        this.Nat_fr = Nat_fr;
    }


}
