/*
 * One scheduled exam as shown to a user. Time data appears twice: as the DateTime values Debut and
 * date, and as the display strings ladate, horaire and Duree_str. Duree itself is an int.
 */
namespace SOLDETRO;
public struct Exam
{
    public int id;
    public int eprv_id ;
    public string Matiere;
    public string Mat_id ;
    public string Classe;
    public TypeExam Type;
    public string derog;
    public string groupeTP ;
    public string Enseignant ;
    public DateTime Debut ; 
    public int  Duree ;
    public string Duree_str ;
    public string Salle ;
    public DateTime date;
    public string ladate ; 
    public bool elim ;
    public bool disp ;
    public string rq;
    public string horaire;
    public string epreuve;
}
