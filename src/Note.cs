/*
 * A student's grade and presence for one epreuve; Groupe is an int while GroupeTP is text.
 */
namespace SOLDETRO;
public struct Note
{
	public string Epreuve_id;
	public string NCE ; 
	public string Nom_ETu ; 
	public int Groupe ; 
	public string GroupeTP ;
	public EtudiantStatut Satut;
	public string Code;
	public string laNote ; 
	public Presence Presence;
	public int AU ; 
	public string CIN;
}
