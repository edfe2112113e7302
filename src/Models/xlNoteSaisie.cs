/*
 * One row of the exported list of marks entered for a test: group, rank, copy code and mark.
 */
namespace SOLDETRO.Models;

public class xlNoteSaisie
{
    public string Groupe { get; set; }
    public string N { get; set; }
    public string Code { get; set; }
    public string Note { get; set; }
}
