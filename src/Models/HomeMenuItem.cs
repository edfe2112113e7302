/*
 * Defines the menu destinations as an enum and a small item that pairs one of them with a display
 * title. The enum has no explicit values, so Inscription is 0, FicheEtu 1 and so on, and inserting
 * or reordering members renumbers every later one.
 */
namespace SOLDETRO.Models
{
    public enum MenuItemType
    {
        Inscription,
        FicheEtu,
        FicheEns,
        EmploiDT,
        EmploiDT2,
        ChargesHeures,
        cours,
        exam,
        Contact, 
        Messagerie, 
        Competence, 
        Notes, 
        Absences,
        Humeur,
        Qualité_Vie,
        Booking,
        Forms,
        Sondage, Agenda, UE, Surveillances,
        Pointage, About, Setting, Menu, Journal, Profil, PointageH, Devoirs, Release, SetEmail, Update, ChangeMDP, NoCompte, Classe, Exclusions
    }
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
