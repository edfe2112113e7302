/*
 * Identifies one week by semester, week number, title and Monday date, all set by the constructor.
 */
namespace SOLDETRO;

public struct SemWeek
{
    public int Semestre;
    public int Semaine;
    public DateTime Lundi;
    public string Titre;

    public SemWeek(int Semestre, int Semaine, string Titre, DateTime Lundi)
    {
        this.Semestre = Semestre;
        this.Semaine = Semaine;
        this.Titre = Titre;
        this.Lundi = Lundi;
    }
}
