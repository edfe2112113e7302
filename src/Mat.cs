/*
 * One subject row of a transcript. It carries unit and subject identifiers, with coefficients,
 * credits and volumes as strings, plus the exam list, the averages and the aRefaire flag.
 */
namespace SOLDETRO;
public struct Mat
{
	public string Classe_id;
	public string Unite_id;
	public string Unite_Nom;
	public int Unite_Semestre;
	public int Unite_Ordre;
	public string Unite_Coeff ; 
	public string Unite_Credits ; 
	public string v_CM ; 
	public string v_TD ; 
	public string v_TP ;
	public string Matiere_id;
	public string Matiere_Nom;
	public string Matiere_ShortNom;
	public int Matiere_Semestre;
	public int Matiere_Ordre;
	public string Matiere_Coeff ; 
	public string Matiere_Credits ;
	public string Regime;
	/// <summary>
	/// A default Mat leaves epreuves null, so the list must be created before anything is added to
	/// it.
	/// </summary>
	public List <eprv> epreuves;
	public Moyenne moyenne;
	public Moyenne_Unite moyenne_unite;
	public bool aRefaire;
}
