/*
 * Teacher grades numbered from Pr at 1 through MAC at 12.
 */
namespace SOLDETRO;
public enum ProfGrade
{
    Pr=1,
    MC,
    MA,
    A,
    CA,
   ExpertNTIC,
   ExpertNU,
   Expert,
   PES,
   Autre,
   Agrege,
   MAC

}
