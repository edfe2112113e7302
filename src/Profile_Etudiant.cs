/*
 * Value-type student profile combining identity, birth, contact, status and enrollment, bac
 * results, parent contact, last login and NStages_Obligatoires. As a struct, assigning or passing
 * it copies every field, so edits to a copy leave the original unchanged.
 */
using Microsoft.Maui.Graphics;
using SOLDETRO.Helpers;

namespace SOLDETRO;

public struct Profile_Etudiant
{
    public string Prenom;
    public string CIN;
    public string NCE;
    public string Prenom_Arabe;
    public string Nom_Arabe;
    public LeSexe Sexe;

    public Ville Gouvernorat;
    public DateTime Date_Naissance;
    public string Lieu_Naissance;
    public string Lieu_Naissance_Arabe;

    public string Adresse;
    public string Email,Mobile;
    public bool isDerog;

    /// <summary>
    /// Status and Inscription are themselves structs, so they are copied along with the profile.
    /// </summary>
    public EtudiantStatut Status;
    public Inscription Inscription;

    public int PFE_id;
    public string Gid;
    public Groupe Etudes;
    public string photo;
    public string photo_date;
    public string id_User;
    public string Google_Email;

    public int annee_bac;
    public Bac_Section Section_bac;
    public LaSession Session_bac;
    public Bac_Mention Mention_bac;
    public string codepostal;
    public string ville;
    public Pays nationalite;
    public Pays pays;

    public string nomparent;
    public LienParent parente;
    public string mobileparent;

    public DateTime LastLogin;

    public string Infos;
    public short id;

    private string m_FullName;
    /// <summary>
    /// Recomputed on every read from Prenom and Nom, so it follows later edits to either.
    /// </summary>
    public string FullName { get { return Tools.Capitalizeletter(Prenom) + " " + Tools.Capitalizeletter(Nom); } set { m_FullName = value; } }

    public string Nom;
    public string Photo;
    public int NStages_Obligatoires;

    public int Calendrier_id;


}
