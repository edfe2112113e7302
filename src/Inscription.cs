/*
 * Enrollment kind with an id, an abbreviation, two name fields and an isRegular flag.
 */
namespace SOLDETRO;
public struct Inscription
{
    public int id;

    private string m_abrev;
    public string Abrev { get { return m_abrev; } set { m_abrev = value; } }

    private string m_Nom;
    public string Nom { get { return m_Nom; } set { m_Nom = value; } }

    private string m_Nom_ar;
    public string Nom_ar { get { return m_Nom_ar; } set { m_Nom_ar = value; } }
    public bool isRegular;

    /// <summary>
    /// Nom is the text shown wherever the value is converted to a string, such as in list controls
    /// or interpolation.
    /// </summary>
    public override string ToString()
    {
        return Nom;
    }

}
