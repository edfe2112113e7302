/*
 * One student absence record, with every field kept as display text.
 */
namespace SOLDETRO;
public struct AbsEtu
{
    public string date;
    public string laSeance;
    public string Type; 
    public string matiere_name;
    public string ENseignant;
   }
