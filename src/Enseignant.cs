/*
 * A teacher account: credentials, user type, login and connection flags, and the teacher profile.
 */
namespace SOLDETRO;
public struct Enseignant
{
    public string id ;
    public string Username ;
    public string Password ;
    public TypeUser Type ;
    public  bool isLoggedin;
    public  bool isConnected;
    public Profile_Enseignant Profile;
   
}
