/*
 * Exam sessions: Principale is 1 and Controle is 2.
 */
namespace SOLDETRO;
public enum LaSession
{
    Principale=1,
    Controle=2
}
