/*
 * A Matiere paired with a CoursType.
 */
namespace SOLDETRO;
public struct Voeux
{
    public Matiere Matiere;
    public CoursType Type;
}
