/*
 * Availability choices, implicitly numbered 0 through 4 from Disponible to Réunions.
 */
namespace SOLDETRO;
public enum Dispo 
{
   Disponible,
   Indifférent,
   Indisponible,
   Exclu,
   Réunions
    
}
