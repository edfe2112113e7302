/*
 * The signed-in user's session: identity, credentials and token, type and flags, a message, menu
 * entries, and one profile per user kind.
 */
using SOLDETRO.Models;

namespace SOLDETRO;
public struct UserInfos
{
    public string id;
    public string Username;
    public string Password;
    public  TypeUser Type;
    public  string GMail;
    public  bool isLoggedin;
    public  bool isConnected;
    public string utoken;
    public string UId;
    public Alert message;
    public bool  pwdChange;
    public List <MasterPageItem> Menus;
    /// <summary>
    /// The three profile fields sit side by side, so one UserInfos value can carry a user of any
    /// kind.
    /// </summary>
    public Profile_Etudiant Profile_Etu ;
    public Profile_Enseignant Profile_Ens ;
    public Profile_Gest Profile_Gest ;
}
