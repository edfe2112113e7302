/*
 * A count, kept as text, for one type label.
 */
namespace SOLDETRO;
public struct MatStatType
{
   public string type ;
   public string nbre ;
}
