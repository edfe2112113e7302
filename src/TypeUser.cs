/*
 * User kinds: All 0, Etudiant 1, Enseignant 2, Gest 3 and Admin 9.
 */
namespace SOLDETRO;
public enum TypeUser
{
    All,
    Etudiant,
    Enseignant,
    Gest,
    Admin = 9
}
