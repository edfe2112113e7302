/*
 * A numbered week of one semester in a calendar, anchored on its Monday.
 */
namespace SOLDETRO;
public struct Semaine
{
    public int Calendrier_id;
    public int Semestre ;
    public int N;
    public DateTime Lundi;

}
