/*
 * A student row in an attendance roll, with an absence count and an elimination flag.
 */
namespace SOLDETRO;
public struct Etu_Abs
{
    public string NCE ; 
    public string Nom ; 
    public string Groupe ; 
    public EtudiantStatut Statut;
    public bool isAbsent;
    public int N_Absence ; 
    public bool isElimine;
}
