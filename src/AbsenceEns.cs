/*
 * A teacher absence entry, typed with semester, date, session number, course kind and CI.
 */
namespace SOLDETRO;
public struct AbsenceEns
{
    public int semestre;
    public DateTime date ;
    public int laSeance ;
    public CoursType Type ;
    public CI_Type CI;
    public string matiere_id;
    public string matiere_name;
}
