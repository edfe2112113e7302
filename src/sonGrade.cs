/*
 * Teacher grade record holding a ProfGrade id, French and Arabic names and abbreviations, ordre,
 * chareg_du with its CoursType, an Avec_Conversion flag, and the coefficients c_Cours, c_TD and
 * c_TP.
 */
namespace SOLDETRO;

public struct sonGrade
{
    private ProfGrade m_id;
    public ProfGrade id { get { return m_id; } set { m_id = value; } }

    private string m_Grade;
    public string Grade { get { return m_Grade; } set { m_Grade = value; } }

    public int ordre;

    public string grade_ar;

    private string m_abrev_fr;
    public string abrev_fr { get { return m_abrev_fr; } set { m_abrev_fr = value; } }
    public string abrev_ar;
    public double chareg_du;
    public CoursType type_du;
    public bool Avec_Conversion;
    public double c_Cours;
    public double c_TD;
    public double c_TP;
}
