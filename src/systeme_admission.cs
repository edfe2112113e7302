/*
 * Minimum general, unit and subject average thresholds, stored as doubles.
 */
namespace SOLDETRO;
 public struct Systeme_Admission{
   public double Moy_Gen_min;
   public double Moy_Unite_min;
   public double Moy_Matiere_Min;
  }
