/*
 * An academic calendar, with its weeks listed per semester and a separate SemWeek list.
 */
namespace SOLDETRO;
public struct Calendrier
{
    public int id;
    public string Nom;
    public int au;
    public List <Semaine> AllSemaines_semestre1;
    public List <Semaine> AllSemaines_semestre2;
    public List <SemWeek> LesSemWeeks;
}
