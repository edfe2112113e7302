/*
 * A class group: ids and names for the group, class and filière, plus the diploma, diploma type
 * and calendar id.
 */
namespace SOLDETRO;
public struct Groupe
{
    public string groupe_id;
    public string groupe_name;
    public string classe_id;
    public string classe_name;
    public string filiere_id;
    public string filiere_name;
    public string Diplome;
    public Type_Diplome  Type_Diplome;
    public int Calendrier_Id;

 }
