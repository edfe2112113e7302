/*
 * Matiere record holding the class, CI kind, h_ and v_ values, semester, unit code, coefficient,
 * credits and evaluation regime, ordered by Nom.
 */
using SOLDETRO.Helpers;

namespace SOLDETRO;

public struct Matiere : IComparable<Matiere>
{
    public string code;
    public int classeid;
    public string classename;
    public CI_Type CI;
    public double h_CM, h_TD, h_TP;
    public double v_CM, v_TD, v_TP;
    public int semestre;
    public ushort unite_code;
    public string ShortName;
    public double coeff;
    public double credits;
    public Regime_eval RegimeEval;

    private string m_Name;
    public string Nom { get { return m_Name; } set { m_Name = value ; } }

    /// <summary>
    /// Uses culture-aware string order; a null Nom on this side throws, while a null other.Nom
    /// sorts first.
    /// </summary>
    public int CompareTo(Matiere other)
    {
        return Nom.CompareTo(other.Nom);
    }
}
