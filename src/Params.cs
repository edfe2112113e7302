/*
 * Constant key strings, each equal to its own member name, so callers refer to a key by member
 * rather than retyping the text.
 */
namespace SOLDETRO;
public static class Params
{
    public const string fullname = "fullname";
    public const string username = "username";
    public const string utoken = "utoken";
    public const string camera = "camera";
    public const string AutoMic = "AutoMic";
    public const string password = "password";
    public const string id = "id";
    public const string gmail = "gmail";
    public const string type = "type";
    /// <summary>
    /// Changing any string here changes the key every caller uses, and a value stored under the old
    /// string is not found under the new one.
    /// </summary>
    public const string datelastdemande = "datelastdemande";
    public const string datelastabsence = "datelastabsence";
    public const string datelastpost = "datelastpost";
    public const string datelastnewsview = "datelastnewsview";
    public const string datelastabsview = "datelastabsview";
    public const string datelastexamview = "datelastexamview";
    public const string datelastnotesview = "datelastnotesview";
    public const string datelastdemandesview = "datelastdemandesview";
    public const string datelastversion = "datelastversion";
    public const string identifiant = "identifiant";
    public const string VoiceRecognitionEnabled = "VoiceRecognitionEnabled";

}
