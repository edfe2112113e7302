/*
 * Notification counts per category, plus an All field.
 */
namespace SOLDETRO;
public struct Notif_nbre
{
     public int All;
     public int News;
     public int Absences;
     public int Exams;
     public int Notes;
     public int Demandes;

}
