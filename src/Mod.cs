/*
 * A module row like Mat, but coefficients, credits, v_ volumes and h_ hours are doubles. It holds
 * both a Regime_eval Matiere_Regime and a string Regime.
 */
namespace SOLDETRO;
public struct Mod
{
	public string Classe_id;
	public string Unite_id;
	public string Unite_Nom;
	public int Unite_Semestre;
	public int Unite_Ordre;
	public double Unite_Coeff ; 
	public double Unite_Credits ; 
	public double v_CM ; 
	public double v_TD ; 
	public double v_TP ;
	public double h_CM ; 
	public double h_TD ; 
	public double h_TP ;
	public string Matiere_id;
	public string Matiere_Nom;
	public string Matiere_ShortNom;
	public int Matiere_Semestre;
	public int Matiere_Ordre;
	public double Matiere_Coeff ; 
	public double Matiere_Credits ;
	public Regime_eval Matiere_Regime;
	public string Regime;
	/// <summary>
	/// Copying a Mod, for instance into a Seance's Mats list, copies the epreuves reference, so the
	/// copies share one list.
	/// </summary>
	public List <eprv> epreuves;
	public Moyenne moyenne;
	public Moyenne_Unite moyenne_unite;
}
