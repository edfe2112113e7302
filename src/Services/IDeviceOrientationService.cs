/*
 * Platform hook that reports the current screen orientation.
 */
namespace SOLDETRO.Services;
public interface IDeviceOrientationService
{
    DeviceOrientation GetOrientation();
}
