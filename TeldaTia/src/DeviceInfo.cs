namespace TeldaTia
{
	public class DeviceInfo
	{
		/// <summary>
		/// Connect is a new node's status; discovery and Load switch it.
		/// </summary>
		public enum DeviceStatus
		{
			Connect,
			Disconnect
		}
	}
}
