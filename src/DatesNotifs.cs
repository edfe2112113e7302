/*
 * Per-user timestamps of the latest post, the latest absence and the latest request.
 */
namespace SOLDETRO;
public struct DatesNotifs
{
 public   string id ;
 public   TypeUser Type ;
 public   DateTime DatelastPost ; 
 public   DateTime DatelastAbsence ; 
 public   DateTime DatelastDemande ; 
}
