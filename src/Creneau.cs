/*
 * A timetable slot: weekday, session number, date, display hours and start and end times.
 */
namespace SOLDETRO;
public struct Creneau
{
    public int Jour;
    public int seance;
    public DateTime date ; 
    public string Horaire  ;
    public DateTime debut  ;
    public DateTime fin  ;
}
