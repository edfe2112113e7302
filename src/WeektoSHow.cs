/*
 * A semester number paired with a week number.
 */
namespace SOLDETRO;
public struct WeektoSHow
{
    public int Semestre;
    public int Semaine;
}
