/*
 * Connectivity states: unknown, connected over Wi-Fi or mobile data, or disconnected.
 */
namespace FenviRio
{
	public enum NetworkState
	{
		Unknown,
		ConnectedWifi,
		ConnectedData,
		Disconnected
	}
}
