/*
 * Result label with a numeric id and the names Nom_M and Nom_F, each kept in a private field.
 */
namespace SOLDETRO;


public struct Resultat
{
    public int id;
    
    private string m_Nom_M;
    public string Nom_M
    { get { return m_Nom_M; } set { m_Nom_M = value; } }

    private string m_Nom_F;
    
    public string Nom_F
    { get { return m_Nom_F; } set { m_Nom_F = value; } }

}
