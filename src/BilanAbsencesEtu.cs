/*
 * Student absence summaries for both semesters, plus the current semester number.
 */
namespace SOLDETRO;
public struct BilanAbsencesEtu
{
    public int current_semestre;
    public BilanAbsSemestre bilan_s1;
    public BilanAbsSemestre bilan_s2;
}
