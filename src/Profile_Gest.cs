/*
 * Value-type staff profile: names in two scripts, CIN, sex, governorate, birth data, contact
 * details, account ids and photo, with FullName derived from Prenom and Nom.
 */
using Microsoft.Maui.Graphics;
using SOLDETRO.Helpers;

namespace SOLDETRO;

public struct Profile_Gest
{
    public string Prenom;
    public string CIN;
    public string Prenom_Arabe;
    public string Nom_Arabe;
    public LeSexe Sexe;

    public Ville Gouvernorat;
    public DateTime Date_Naissance;
    public string Lieu_Naissance;
    public string Lieu_Naissance_Arabe;

    public string Adresse;
    public string Email,Mobile;
    public string id_User;
    public string Google_Email;

    private string m_FullName;
    /// <summary>
    /// Recomputed on every read, so it follows later changes to Prenom and Nom.
    /// </summary>
    public string FullName { get {  return Tools.Capitalizeletter(Prenom) + " " + Tools.Capitalizeletter(Nom); }set { m_FullName = value; } }


    public string Nom;
    public string Photo;
    


}
