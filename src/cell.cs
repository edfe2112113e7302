/*
 * One grid cell for a date and session, with absence, current and enabled flags and display text.
 */
namespace SOLDETRO;
public struct cell
{    
    public string cid ;
    public DateTime date;
    public int sc;
    public bool absence ;
    public bool current ;
    public bool enabled ;
    public DateTime lundi;
    public string semaine;
    public string texte ;
}
