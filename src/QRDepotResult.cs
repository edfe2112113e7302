/*
 * Outcome of checking a PFE deposit QR code. It holds validity with an error list and the deposit
 * details. For each of enc, rapp and comm it holds a decision string and a MAUI Color.
 */
namespace SOLDETRO;
using Microsoft.Maui.Graphics;

public struct QRDepotResult
{
    public bool isValid;
    public List<string> erreurs;
    public string code;
    public string code_PFE;
    public string date_depot;
    public string sujet;
    public string filiere;
    public string rapporteur;
    public string encadreur;
    public string etudiants;
    public string enc_dec;
    public Color enc_clr;
    public string rapp_dec;
    public Color rapp_clr;
    public string comm_dec;
    public Color comm_clr;
}
