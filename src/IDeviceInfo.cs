/*
 * Platform hook that returns the device operating system version as text.
 */
namespace SOLDETRO;
public interface IDeviceInfo
{
	string GetOSVersion();
}
