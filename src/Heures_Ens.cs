/*
 * Teaching hours split into Cours, TD and TP, stored as doubles.
 */
namespace SOLDETRO;
public struct Heures_Ens
{
   public double Cours;
   public double TD;
   public double TP;  
}
