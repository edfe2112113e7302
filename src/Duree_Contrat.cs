/*
 * Contract duration kinds, covering full-year, per-semester and other variants, numbered from 1.
 */
namespace SOLDETRO;
public enum Duree_Contrat
{
    Annuel_Temps_plein=1,
    Semestriel_S1=2,
    Semestriel_S2=3,
    Annuel_demi_temps=4,
    Autre=5

}
