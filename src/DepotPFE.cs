/*
 * A PFE deposit record whose fields, including note and mention, are all display strings.
 */
namespace SOLDETRO;
public struct DepotPFE
{
    public string laDate;
    public string Plagiat;
    public string soutenance;
    public string president;
    public string rapporteur;
    public string note;
    public string mention;
}
