/*
 * Notification categories from News to Notes, numbered 1 to 5.
 */
namespace SOLDETRO;
public enum notiftype
{
    News=1,
    Absence,
    Demande,
    Exam,
    Notes
}
