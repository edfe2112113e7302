/*
 * Exam presence states: NC is 0 and the rest count up to Validation_Credits at 9.
 */
namespace SOLDETRO;
public enum Presence
{
    NC=0,//non concerné(non définie)
    Present,
    Absent,
    Copie_Blanche,
    Dispensé,
    Eliminé,
    Non_Concerne,
    Equivalence,
    Dispense_Exceptionnelle,
    Validation_Credits
}
