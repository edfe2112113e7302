/*
 * Navigation targets numbered 0 to 21, with None at -1 for no page. Student, teacher and Gest
 * pages share one sequence.
 */
namespace SOLDETRO;
public enum PageId
{
    None=-1,
    MainPage=0,
    News_Notifs=1,
    Calendrier_Univ=2,
    EdT=3,
    Saisie_QRCode=4,
    Calendrier_Exam=5,
    Notes_Ens=6,
    Bilan_Charge=7,
    Absences_Ens=8,
    Registre_Appel=9,
    Profil_Ens=10,
    Logout=11,
    Absences_Etu=12,
    Notes_Etu=13,
    Demandes=14,
    Stages_PFE=15,
    Profil_Etu=16,
    Profil_Gest=17,
    Saisie_QRCode_Gest=18,
    Saisie_Nom_Ens=19,
    Saisie_Nom_Gest=20,
    UpdatePage =21
}
