/*
 * One form field of a request model, with its input type, choices, value and file flag.
 */
namespace SOLDETRO;
public struct Field
{
    public string id ;
    public string modele_id ;
    public string field_id;
    public string field_name;
    public TypeInput type ;
    public List <string> Choix;
    public string value;
    public bool isFile;
}
