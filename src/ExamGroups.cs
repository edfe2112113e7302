/*
 * A display name paired with the list of group names it covers.
 */
namespace SOLDETRO;
public struct ExamGroups
{
    public string nom_str ;
    public List<string> groups ;
}
