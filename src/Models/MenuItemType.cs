/*
 * Menu item kinds Browse and About.
 */
namespace SOLDETRO.Models;
public enum MenuItemType
{
    Browse,
    About
}
