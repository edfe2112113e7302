/*
 * Lists the diploma kinds as static Diplome values, each with an id and Arabic and French names.
 * Liste holds them in rising id order. GetById turns a stored id back into a value, with ND
 * standing for any id it does not know.
 */
namespace SOLDETRO;
public struct Diplomes
{
    /// <summary>
    /// ND, with id 0, is also the fallback value, so a stored 0 and an unknown id read back the
    /// same.
    /// </summary>
    public static readonly Diplome ND = new Diplome() { id = 0, Nom_ar = "-", Nom_fr = "ND" };
    public static readonly Diplome Habilitation = new Diplome() { id = 1, Nom_ar = "التأهيل الجامعي", Nom_fr = "Habilitation Universitaire" };
    public static readonly Diplome Doctorat = new Diplome() { id = 2, Nom_ar = "دكتوراه", Nom_fr = "Doctorat" };
    public static readonly Diplome Ingeniorat = new Diplome() { id = 3, Nom_ar = "هندسة", Nom_fr = "Ingéniorat" };
    public static readonly Diplome Master_Rech = new Diplome() { id = 4, Nom_ar = "ماجستير بحث", Nom_fr = "Mastère de Recherche" };
    public static readonly Diplome Master_pro = new Diplome() { id = 5, Nom_ar = "ماجستير مهني", Nom_fr = "Mastère Professionnel" };
    public static readonly Diplome Master_Ancien_regime = new Diplome() { id = 6, Nom_ar = "ماجستير نظام قديم", Nom_fr = "Master Ancien Régime" };
    public static readonly Diplome Maitrise = new Diplome() { id = 7, Nom_ar = "أستاذية", Nom_fr = "Maîtrise" };
    public static readonly Diplome Licence_Fondamentale = new Diplome() { id = 8, Nom_ar = "إجازة أساسية", Nom_fr = "Licence Fondamentale" };
    public static readonly Diplome Licence_Appliquee = new Diplome() { id = 9, Nom_ar = "إجازة تطبيقية", Nom_fr = "Licence Appliquée" };
    public static readonly Diplome Licence = new Diplome() { id = 10, Nom_ar = "إجازة", Nom_fr = "Licence" };


    public static readonly Diplome DUT = new Diplome() { id = 11, Nom_ar = "دبلوم تكنلوجيا ", Nom_fr = "diplôme universitaire de technologie" };
    /// <summary>
    /// Autre takes id 99, so ids 12 to 98 have no value.
    /// </summary>
    public static readonly Diplome Autre = new Diplome() { id = 99, Nom_ar = "أخرى", Nom_fr = "Autre" };




    /// <summary>
    /// Declared after every value it lists: static fields initialize in textual order, and an
    /// earlier placement would store default values.
    /// </summary>
    public static List<Diplome> Liste = new List<Diplome> {ND, Habilitation, Doctorat, Ingeniorat, Master_Rech, Master_pro, Master_Ancien_regime, Maitrise, Licence_Fondamentale, Licence_Appliquee, Licence, DUT, Autre};

    public static Diplome GetById(int id)
    {
        switch (id)
        {
            case 1: return Habilitation;
            case 2: return Doctorat;
            case 3: return Ingeniorat;
            case 4: return Master_Rech;
            case 5: return Master_pro;
            case 6: return Master_Ancien_regime;
            case 7: return Maitrise;
            case 8: return Licence_Fondamentale;
            case 9: return Licence_Appliquee;
            case 10: return Licence;

            case 11: return DUT;
            case 99: return Autre;

            // Id 0 has no case of its own and reaches this default, as do unknown ids such as 12;
            // both return ND.
            default: return ND;

        }
    }
}
