/*
 * A result flag paired with a message text.
 */
namespace SOLDETRO;
public struct apiReponse
{
    public bool result;
    public string message;
}
