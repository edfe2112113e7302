/*
 * A sheet's content: the header row, then one list of cell texts per row.
 */
namespace SOLDETRO.Models;

public class ExcelStructure
{
    public List<string> Headers { get; set; } = new();
    public List<List<string>> Values { get; set; } = new();
}
