/*
 * A student's final project: an existence flag, the subject details and its latest deposit.
 */
namespace SOLDETRO;
public struct PFE
{
    public bool existe ; 
    public string sujet ; 
    public string lieu ; 
    public string encadreurs ; 
    public string description ; 
    public string travail ; 
    public string outils ;
    public DepotPFE lastdepot;

}
