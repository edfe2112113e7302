/*
 * Defines teacher statuses with an id, abbreviation, Mubasher flag and French and Arabic names,
 * and fixes the allowed statuses as static values. Liste enumerates them and GetById maps a stored
 * id back to one.
 */
namespace SOLDETRO;

public struct ProfStatus
{
    public int id;
    public string Abrev;
    /// <summary>
    /// Among the predefined values, Mubasher is false only for Detache and Mutation.
    /// </summary>
    public bool Mubasher;

    private string m_Nom_ar;
    public string Nom_ar { get { return m_Nom_ar; } set { m_Nom_ar = value; } }

    private string m_Nom_fr;
    public string Nom_fr { get { return m_Nom_fr; } set { m_Nom_fr = value; } }
}

public struct ProfStatuts
{
    public static readonly ProfStatus Permanent = new ProfStatus() { id = 0, Abrev = "P", Nom_fr = "Permanent", Nom_ar = "قار", Mubasher = true };
    public static readonly ProfStatus Contractuel = new ProfStatus() { id = 1, Abrev = "C", Nom_fr = "Contractuel", Nom_ar = "متعاقد", Mubasher = true };
    public static readonly ProfStatus Vacataire = new ProfStatus() { id = 2, Abrev = "V", Nom_fr = "Vacataire", Nom_ar = "عرضي", Mubasher = true };
    public static readonly ProfStatus Visiteur = new ProfStatus() { id = 3, Abrev = "Z", Nom_fr = "Visiteur", Nom_ar = "زائر", Mubasher = true };
    public static readonly ProfStatus Detache = new ProfStatus() { id = 4, Abrev = "D", Nom_fr = "Detache", Nom_ar = "", Mubasher = false };
    public static readonly ProfStatus Mutation = new ProfStatus() { id = 5, Abrev = "M", Nom_fr = "Mutation", Nom_ar = "نقلة", Mubasher = false };
    public static readonly ProfStatus Attache = new ProfStatus() { id = 6, Abrev = "A", Nom_fr = "Attache", Nom_ar = "ملحق", Mubasher = true };
    /// <summary>
    /// Statut_Null, with id -1 and empty names, is left out of Liste and is never returned by
    /// GetById, so it can only be reached by direct reference.
    /// </summary>
    public static readonly ProfStatus Statut_Null = new ProfStatus() { id = -1, Abrev = "N", Nom_fr = "", Nom_ar = "", Mubasher = true };

    /// <summary>
    /// The order follows ids 0 to 6, so Liste[id] equals GetById(id) for those ids.
    /// </summary>
    public static List<ProfStatus> Liste = new List<ProfStatus> { Permanent, Contractuel, Vacataire, Visiteur, Detache, Mutation, Attache };

    public static ProfStatus GetById(int id)
    {
        switch (id)
        {
            case 0: return Permanent;
            case 1: return Contractuel;
            case 2: return Vacataire;
            case 3: return Visiteur;
            case 4: return Detache;
            case 5: return Mutation;
            case 6: return Attache;
            // Unknown ids, including -1, return Permanent.
            default: return Permanent;
        }
    }
}
