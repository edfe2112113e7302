/*
 * Outcome of checking a grade-sheet QR code: validity and errors, the epreuve and class, the
 * student identifiers, the grade and presence, the cb flag, and the group and teacher.
 */
namespace SOLDETRO;
public struct QRResult
{
    public bool isValid;
    public List<string> erreurs;
    public string epreuve_id;
    public string epreuve;
    public string epreuve_saved;    
    public string classe;
    public string code;
    public string note;
    public string presence;
    public bool cb;
    public string etudiant;
    public string nce;
    public string cin;
    public int groupe_id;
    public string groupe;
    public string enseignant;    
}
