/*
 * One semester's absence list, per-subject statistics and the overall rate as text.
 */
namespace SOLDETRO;
public struct BilanAbsSemestre
{
    public int semestre;
    public List<AbsEtu> absences;
    public List<MatStat> bilan;
    public string Taux_global;
   }
