/*
 * Deliberation outcome for a student. It holds the principal and Controle session results, the
 * credit-validation figures, and the deliberation dates with their validity flags. It also holds
 * switches for showing notes, the admission thresholds, and the admis and ajourné flags.
 */
using Microsoft.Maui.Controls;

namespace SOLDETRO;

public struct Resultat_Delib
{
    public Resultat_Session resultat_principale;
    public Resultat_Session resultat_controle;
    public int au_admis_credits;
    public double moyenne_validation_credits;
    public double credits_validation_credits;
   public string date_delib_p;
   public string date_delib_c;
   public bool delib_p_valide;
   public bool delib_c_valide;
   public bool afficher_notes_r;
   public bool afficher_notes_p_s1;
   public bool afficher_notes_p_s2; 
    public bool terminale;
    public bool formation_diplomante;
    public bool PFE_pour_validation;
    public Systeme_Admission SystemeAdmission;
    public bool isAdmis_p ;
    public bool isAdmis_c;
    public bool isAjourne;
}
