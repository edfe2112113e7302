/*
 * A surveillance duty: its date, session number, and the pub_surv and absence flags.
 */
namespace SOLDETRO;
public struct Surveillance
{
    public DateTime ldate;
    public int seance;
    public bool pub_surv;
    public bool absence;
}
