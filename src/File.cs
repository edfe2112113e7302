/*
 * An uploaded file's field, name and URL; within this namespace it shadows System.IO.File.
 */
namespace SOLDETRO;
public struct File
{
    public string Field;
    public string Name;
    public string URL;
}
