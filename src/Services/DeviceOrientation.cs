/*
 * Screen orientation kinds, with Undefined as the default value 0.
 */
namespace SOLDETRO.Services;
public enum DeviceOrientation
{
    Undefined,
    Landscape,
    Portrait
}
