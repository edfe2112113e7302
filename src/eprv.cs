/*
 * One epreuve's name, grade and coefficient as text, plus a rattrapage flag.
 */
namespace SOLDETRO;
public struct eprv
{
    public string epreuve;
    public string note;
    public string Coeff;
    public bool isRattrapage;
}
