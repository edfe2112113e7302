/*
 * Settings read as a whole: a request limit, the academic year and an elimination rate. It also
 * holds per-semester lists of week numbers excluded for ratt and for exams, and the exam session
 * lists for students and teachers.
 */
namespace SOLDETRO;
public struct Config
{
    public int nbre_max_demandes;
    public int annee_univ ; 
    public double taux_elimination ; 
    public List <int> semaines_exclues_ratt_s1; 
    public List <int> semaines_exclues_ratt_s2; 
    public List <int> semaines_exclues_exam_s2 ;    
    public List <int> semaines_exclues_exam_s1 ;    
    public List <int> session_examens_etu; 
    public List <int> session_examens_ens; 
    public int  au_resultats; 
}
