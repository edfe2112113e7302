/*
 * A module exam as seen by a teacher. Groups appear both as display text and as an id list,
 * alongside the anonymity, online and validation flags. classe_id is an int here.
 */
namespace SOLDETRO;
public struct ModuleExam
{
    public string  epreuve_id ;
    public int semestre;
    public string module;
    public string classe_name;
    public string module_id;
    public TypeExam type;
    public string groupes;
    public List<string> groupesids;
    public bool Anonyme;
    public bool OnLine;
    public bool notes_valides;
    public int classe_id;
    public string Enseignant;
    public string Ens_id;
}
