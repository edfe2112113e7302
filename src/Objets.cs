/*
 * Static reference lists of bac sections, countries and governorates, shared across the app. Each
 * list holds structs, so an element read from it is a copy, and changing that copy leaves the list
 * unchanged. Changes must go through the list itself, and because the lists are static and
 * mutable, every caller sees them.
 */
namespace SOLDETRO;

class Objets
{

    /// <summary>
    /// Ordered by French name, not by id, so sections must be looked up by id with a search rather
    /// than by index.
    /// </summary>
    public static List<Bac_Section> LesBacs = new List<Bac_Section>{
        new Bac_Section(5, "Economie et gestion", "الاقتصاد والتصرف"),
        new Bac_Section(4, "Informatique", "الاعلامية"),
        new Bac_Section(1, "Lettre", "الآداب"),
        new Bac_Section(2, "Mathématiques", "الرياضيات"),
        new Bac_Section(6, "Sciences", "العلوم التجريبية"),
        new Bac_Section(7, "Sport", "الرياضة"),
        new Bac_Section(3, "Technique", "التقنية")
    };

    /// <summary>
    /// Tunisie comes first, ahead of ids as low as 12, so list order says nothing about id and
    /// lookups must search.
    /// </summary>
    public static List<Pays> LesPays = new List<Pays>
    {
        new Pays(788,"Tunisie","Tunisien","Tunisienne"),
        new Pays(12,"Algérie","Algérien","Algérienne"),
        new Pays(478,"Mauritanie","Mauritanien","Mauritanienne"),
        new Pays(148,"Tchad","Tchadien","Tchadienne"),
        new Pays(250,"France","Français","Française"),
        new Pays(276,"Allemagne","Allemand","Allemande"),
        new Pays(288,"Ghana","ghanéen","Ghanéenne"),
        new Pays(384,"Côte d'Ivoire","Ivoirien","Ivoirienne"),
        new Pays(324,"Guinée","Guinéenne","Guinéenne"),
        new Pays(404,"Kenya","Kényen","Kényenne"),
        new Pays(434,"Libye","Libye","Libyenne"),
        new Pays(504,"Maroc","Marocain","Marocaine"),
        new Pays(686,"Sénégal","Sénégalais","Sénégalaise"),
        new Pays(706,"Somalie","somali","somalienne")
     };

    /// <summary>
    /// Ids run 1 to 26 in order, so while the list is unchanged Gouvernorats[id - 1] has that id;
    /// for example, index 16 holds id 17, Sfax.
    /// </summary>
    public static List<Ville> Gouvernorats = new List<Ville>
    {
        new Ville(1, "Ariana", "أريانة"),
        new Ville(2, "Beja", "باجة"),
        new Ville(3, "Ben Arous", "بن عروس"),
        new Ville(4, "Bizerte", "بنزرت"),
        new Ville(5, "Gabès", "قابس"),
        new Ville(6, "Gafsa", "قفصة"),
        new Ville(7, "Jendouba", "جندوبة"),
        new Ville(8, "Kairouan", "قيروان"),
        new Ville(9, "Kasserine", "قصرين"),
        new Ville(10, "Kebili", "قبلي"),
        new Ville(11, "Kef", "الكاف"),
        new Ville(12, "Mahdia", "المهدية"),
        new Ville(13, "Manouba", "منوبة"),
        new Ville(14, "Medenine", "مدنين"),
        new Ville(15, "Monastir", "المنستير"),
        new Ville(16, "Nabeul", "نابل"),
        new Ville(17, "Sfax", "صفاقس"),
        new Ville(18, "Sidi Bouzid", "سيدي بوزيد"),
        new Ville(19, "Siliana", "سليانة"),
        new Ville(20, "Sousse", "سوسة"),
        new Ville(21, "Tataouine", "تطاوين"),
        new Ville(22, "Touzeur", "توزر"),
        new Ville(23, "Tunis", "تونس"),
        new Ville(24, "Zaghouan", "زغوان"),
        new Ville(25, "Tunis2", "تونس2"),
        new Ville(26, "Sfax2", "صفاقس2")
    };
}
