/*
 * Exam record linked to a subject by Matiere_id and to an academic year by AnneeUniv_id, with a
 * coefficient, TypeExam, Duree and flags.
 */
using SOLDETRO.Helpers;
using System.Text.Json.Serialization;

namespace SOLDETRO;


public struct Epreuve
{
    public string id;
    public string Matiere_id;
    public double Coefficient;
    public TypeExam type { get { return m_type; } set { m_type = value; } }
    private TypeExam m_type;

    public bool ForDerog;
    public bool Anonyme;
    public int Duree; public bool Prog_EnLigne;
    public int AnneeUniv_id;
}
