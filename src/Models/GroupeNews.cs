/*
 * News audiences, from All at 0 to User_ids at 5.
 */
namespace SOLDETRO.Models;


public  enum GroupeNews
{
    All = 0,
    Etudiants=1,
    Enseignant=2,   
    Classe=3
,GroupesTP=4,
    User_ids=5
}
