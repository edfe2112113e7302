/*
 * Menu item kinds: Browse is 0 and Logout is 1.
 */
namespace SOLDETRO.Models;

public enum MasterPageItemType
{
    Browse = 0,
    Logout
    
}
