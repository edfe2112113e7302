/*
 * Defines CI kinds. Each has an id, abbreviation, name, isCI flag and the weights Ch_CM, Ch_TD and
 * Ch_TP. The five allowed kinds are fixed as static values, which GetById and the two id-based
 * predicates resolve against.
 */
namespace SOLDETRO;

public struct CI_Type
{
    public string Abrev;
    private string m_Nom;
    public string Nom { get { return m_Nom; } set { m_Nom = value; } }
    public bool isCI;
    public double Ch_CM;
    public double Ch_TD;
    public double Ch_TP;
    private int m_id;
    public int id { get { return m_id; } set { m_id = value; } }
}

public struct CI_Types
{
    /// <summary>
    /// NotCI keeps every weight at 1, while each CI kind splits a total of 1 between Ch_CM and one
    /// other weight, for example 2/3 plus 1/3.
    /// </summary>
    public static readonly CI_Type NotCI = new CI_Type() { id = 0, Nom = "Not CI", Abrev = "Non", isCI = false, Ch_CM = 1, Ch_TD = 1, Ch_TP = 1 };
    public static readonly CI_Type CM_TD_12 = new CI_Type() { id = 1, Nom = "CI Cours TD 1/2 1/2", Abrev = "CI_TD12", isCI = true, Ch_CM = 0.5, Ch_TD = 0.5, Ch_TP = 0 };
    public static readonly CI_Type CM_TP_12 = new CI_Type() { id = 2, Nom = "CI Cours TP 1/2 1/2", Abrev = "CI_TP12", isCI = true, Ch_CM = 0.5, Ch_TD = 0, Ch_TP = 0.5 };
    public static readonly CI_Type CM_TD_23 = new CI_Type() { id = 3, Nom = "CI Cours TD 2/3 1/3", Abrev = "CI_TD23", isCI = true, Ch_CM = 2.0 / 3, Ch_TD = 1.0 / 3, Ch_TP = 0 };
    public static readonly CI_Type CM_Tp_23 = new CI_Type() { id = 4, Nom = "CI Cours TP 2/3 1/3", Abrev = "CI_TP23", isCI = true, Ch_CM = 2.0 / 3, Ch_TD = 0, Ch_TP = 1.0 / 3 };

    /// <summary>
    /// Declared after the five values, so it copies them once they are initialized; because CI_Type
    /// is a struct, its entries are copies rather than shared instances.
    /// </summary>
    public static List<CI_Type> Liste = new List<CI_Type> { NotCI, CM_TD_12, CM_TP_12, CM_TD_23, CM_Tp_23 };

    public static CI_Type GetById(int id)
    {
        switch (id)
        {
            case 0: return NotCI;
            case 1: return CM_TD_12;
            case 2: return CM_TP_12;
            case 3: return CM_TD_23;
            case 4: return CM_Tp_23;
        }
        // Any other id, such as 7 or -1, returns NotCI.
        return NotCI;
    }

    public static bool isCI_TD(CI_Type ci)
    {
        // Matches by id only, so the weights carried by the argument are never checked.
        if (ci.id == CM_TD_12.id | ci.id == CM_TD_23.id)
            return true;
        else
            return false;
    }
    public static bool isCI_TP(CI_Type ci)
    {
        if (ci.id == CM_TP_12.id | ci.id == CM_Tp_23.id)
            return true;
        else
            return false;
    }

}
