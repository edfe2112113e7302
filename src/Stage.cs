/*
 * An internship record: an existence flag, with period, place, contact, validation, deposit,
 * evaluation, examiner, soutenance and subject held as text.
 */
namespace SOLDETRO;
public struct Stage
{
   public bool existe;
   public string periode;
   public string lieu;
   public string reponsable;
   public string coordonnees;
   public string validation;
   public string datedepot;
   public string Evaluation;
   public string examinateur;
   public string soutenance;
   public string sujet;

}
