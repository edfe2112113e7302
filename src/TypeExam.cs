/*
 * Exam kinds numbered from DS at 1 through Projet at 13.
 */
namespace SOLDETRO;
public enum TypeExam
{
    DS=1,
    Examen,
    Controle,
    TP,
    Oral,
    test,
    DC,
    PFE,
    Autre,
    Expose,
    Exercice,
    Autre_presentielle,
    Projet
}
