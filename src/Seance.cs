/*
 * A timetable session: subjects as a Mod list and as text, the type, week, slot and room, and the
 * groups as ids and as display text.
 */
namespace SOLDETRO;
public struct Seance
{
    public int id;
    public string Mat_str;
    public List<Mod> Mats;
    public string Type;
    public int semaine;
    public Creneau Creneau;
    public string salle;
    public int Rattrapage_De;
    public string Remplacant;
    public bool isAbsence;
    public List <string> groupes_id;
    public string Groupes;
}
