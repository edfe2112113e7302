/*
 * Evaluation regime codes RM and CC, numbered 0 and 1.
 */
namespace SOLDETRO;

public enum Regime_eval
{
    RM,
    CC
}
