/*
 * One session's semester and overall averages, credits and result, all as display strings.
 */
namespace SOLDETRO;
public struct Resultat_Session
{
    public string moyenne_s1;
    public string credits_s1;
    public string moyenne_s2;
    public string credits_s2;
    public string moyenne_generale;
    public string total_credits;
    public string resultat;
}
