/*
 * Per-subject absence rate, elimination text and counts broken down by type.
 */
namespace SOLDETRO;
public struct MatStat
{
   public string matiere ;
   public string taux ;
   public string Elimine ;
   public List < MatStatType > stats ;
}
