/*
 * Defines student statuses, each with an id, abbreviation, isRegular flag and the name fields
 * Nom_M, Nom_F, Nom_M_ar and Nom_F_ar, and fixes the allowed statuses as static values. Liste
 * holds all nine and Regstats holds the subset flagged regular. GetById maps a stored id back to a
 * value and falls back to ND.
 */
namespace SOLDETRO;

public struct EtudiantStatut
{
    public int id;
    public bool isRegular;

    private string m_abrev;
    public string Abrev { get { return m_abrev; } set { m_abrev = value; } }

    private string m_Nom_M;
    public string Nom_M { get { return m_Nom_M; } set { m_Nom_M = value; } }

    private string m_Nom_F;
    public string Nom_F { get { return m_Nom_F; } set { m_Nom_F = value; } }

    private string m_Nom_F_ar;
    public string Nom_F_ar { get { return m_Nom_F_ar; } set { m_Nom_F_ar = value; } }

    private string m_Nom_m_ar;
    public string Nom_M_ar { get { return m_Nom_m_ar; } set { m_Nom_m_ar = value; } }

    /// <summary>
    /// The display text is Nom_M; among the predefined values, Nom_F differs from it only for
    /// Diplome and Ancien.
    /// </summary>
    public override string ToString()
    {
        return Nom_M;
    }
}

public struct EtudiantStatuts
{
    /// <summary>
    /// Ids run 0 to 4 and then 6 to 9, so no status has id 5.
    /// </summary>
    public static readonly EtudiantStatut ND = new EtudiantStatut() { id = 0, Abrev = "ND", Nom_M = "ND", Nom_F = "ND", Nom_M_ar = "", Nom_F_ar = "", isRegular = false };
    public static readonly EtudiantStatut Nouveau = new EtudiantStatut() { id = 1, Abrev = "N", Nom_M = "Nouveau", Nom_F = "Nouveau", Nom_M_ar = "", Nom_F_ar = "", isRegular = true };
    public static readonly EtudiantStatut Redoublant = new EtudiantStatut() { id = 2, Abrev = "R", Nom_M = "Redoublant", Nom_F = "Redoublant", Nom_M_ar = "", Nom_F_ar = "", isRegular = true };
    public static readonly EtudiantStatut Derogataire = new EtudiantStatut() { id = 3, Abrev = "D", Nom_M = "Dérogataire", Nom_F = "Dérogataire", Nom_M_ar = "", Nom_F_ar = "", isRegular = true };
    public static readonly EtudiantStatut Diplome = new EtudiantStatut() { id = 4, Abrev = "Dp", Nom_M = "Diplomé", Nom_F = "Diplomée", Nom_M_ar = "", Nom_F_ar = "", isRegular = false };
    public static readonly EtudiantStatut Redoublant_PFEnonValide = new EtudiantStatut() { id = 6, Abrev = "RPFE", Nom_M = "Redoublant PFE non valide", Nom_F = "Redoublant PFE non valide", Nom_M_ar = "", Nom_F_ar = "", isRegular = false };
    public static readonly EtudiantStatut Redoublant_CreditsnonValide = new EtudiantStatut() { id = 7, Abrev = "RCr", Nom_M = "Redoublant Crédits", Nom_F = "Redoublant Crédits", Nom_M_ar = "", Nom_F_ar = "", isRegular = false };
    public static readonly EtudiantStatut Derogataire_PFEnonValide = new EtudiantStatut() { id = 8, Abrev = "DPFE", Nom_M = "Dérogataire PFE non valide", Nom_F = "Dérogataire PFE non valide", Nom_M_ar = "", Nom_F_ar = "", isRegular = false };
    public static readonly EtudiantStatut Ancien = new EtudiantStatut() { id = 9, Abrev = "A", Nom_M = "Ancien", Nom_F = "Ancienne", Nom_M_ar = "", Nom_F_ar = "", isRegular = false };

    /// <summary>
    /// Must stay after the nine values. Static fields initialize in textual order, so a Liste
    /// declared earlier would hold default structs with id 0 and null names.
    /// </summary>
    public static List<EtudiantStatut> Liste = new List<EtudiantStatut> { ND, Nouveau, Redoublant, Derogataire, Diplome, Redoublant_PFEnonValide, Redoublant_CreditsnonValide, Derogataire_PFEnonValide, Ancien };

    /// <summary>
    /// Must run after Liste, otherwise FindAll would be called on null and the type initializer
    /// would throw. FindAll returns a new list, so later edits to Liste do not reach Regstats,
    /// which holds Nouveau, Redoublant and Derogataire.
    /// </summary>
    public static List<EtudiantStatut> Regstats = Liste.FindAll(x => x.isRegular);

    public static EtudiantStatut GetById(int id)
    {
        switch (id)
        {
            case 0: return ND;
            case 1: return Nouveau;
            case 2: return Redoublant;
            case 3: return Derogataire;
            case 4: return Diplome;
            case 6: return Redoublant_PFEnonValide;
            case 7: return Redoublant_CreditsnonValide;
            case 8: return Derogataire_PFEnonValide;
            case 9: return Ancien;
            // Any id without a case above, for example 5, returns ND.
            default: return ND;
        }
    }
}
