/*
 * Declares ServiceDialogBuilder as an internal class with no members.
 */
namespace SOLDETRO.Platforms.Android
{
    class ServiceDialogBuilder
    {
    }
}
