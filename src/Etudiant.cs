/*
 * A student account: credentials, user type, login and connection flags, and the student profile.
 */
namespace SOLDETRO;
public struct Etudiant
{
    public string id ;
    public string Username ;
    public string Password ;
    public TypeUser Type ;
    public  bool isLoggedin;
    public  bool isConnected;
    public Profile_Etudiant Profile;
}
