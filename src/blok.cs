namespace SOLDETRO;

using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

/// <summary>
/// A teaching block: type, semester, module ids, names, classes, CM, TD and TP hours, the CI type
/// and the groups.
/// </summary>
public struct blok
{
	public string id ; 
	public CoursType type;   
	public int semestre ; 
	public string mIds ; 
	public string noms ; 
	public string classes ; 
	public double h_cm;
	public double h_td;
	public double h_tp;
    public CI_Type ci;
    public string  groupes;

}
