/*
 * A transcript: nce, year, deliberation results, subject rows and session number.
 */
namespace SOLDETRO;
public struct releve
{
    public string nce ;
    public string au ;
    public Resultat_Delib Resultats;
    public List<Mat> Mats;
    public int session;
}
