/*
 * Single-method contract; each implementer defines what UpdateMe does.
 */
namespace SOLDETRO;
public interface IUpdateMe
{
    void UpdateMe();
}
