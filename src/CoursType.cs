/*
 * Course kinds; the numbering skips 8, so CoursTD is 9 and TDCours is 10.
 */
namespace SOLDETRO;
public enum CoursType
{
   Cours=0,
   TD=1,
   TP=2,
   CI=3,
   Langues=4,
   ADMIN=5,
   PFE=6,
   All=7,
   CoursTD=9,
   TDCours=10
}
