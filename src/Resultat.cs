/*
 * Result label with a numeric id and the names Nom_M and Nom_F, each kept in a private field.
 */
namespace SOLDETRO;


public struct Resultat
{
    public int id;
    
    private string m_Nom_ar;
    public string Nom_M
    { get { return m_Nom_ar; } set { m_Nom_ar = value; } }

    private string m_Nom_fr;
    
    public string Nom_F
    { get { return m_Nom_fr; } set { m_Nom_fr = value; } }

}
