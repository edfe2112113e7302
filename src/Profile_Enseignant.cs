/*
 * Teacher profile holding identity, contact details, institute and department, specialty id and
 * last diploma. It also carries the Voeux and Dispo lists, grade and status strings,
 * titularisation and contract data, and address, with FullName derived from Prenom and Nom.
 */
using SOLDETRO.Helpers;

namespace SOLDETRO;

public struct Profile_Enseignant
{
    public string PiD;
    public string id_stat;
    public string Nom;
    public string ArabicName;
    public int Institut_id;
    public string Departeent;
    public string CIN, Matricule;
    public int SaSpecialite_id;
    public LeSexe Sexe;
    public string email;
    public string phone;
    public bool EmploiFixed;
    public Diplome DernierDiplome;
    /// <summary>
    /// Both lists are null until assigned, and struct copies share the same list objects.
    /// </summary>
    public List<Voeux> SesVoeux;
    public List<Dispo> SesDispos;

    public string Prenom;
    public string Id_User_SiteWeb;

    private string m_FullName;
    /// <summary>
    /// Unlike the student and staff profiles, formats the joined "Prenom Nom" string with a single
    /// Tools.FormatName call.
    /// </summary>
    public string FullName { get {  return Tools.FormatName(Prenom + " " + Nom); } set { m_FullName = value;} }
    public string GoogleEmail;
    public Pays Nationality;
    public DateTime date_naissance;
    public string lieu_naissance;
    public Heures_Ens Rabattemment_S1,Rabattemment_S2;
    public string Current_Grade;
    public DateTime Date_Passage_Grade;
    public string Current_Statut;
    public bool isTitularise;
    public DateTime Date_Titularisation;
    public Contrat Current_Contrat;
    public bool isContractuel;
    public string usrname;
    public string Photo;
    public string Adresse;
    public string Ville;
    public Ville Gouvernorat;
    public Pays Pays;
    public string CodePostal;
}
