namespace TeldaTia
{
	/// <summary>
	/// The Win32 MB_* values for DeviceNode.MessageBox.
	/// </summary>
	public enum MessageBoxFlag
	{
		Ok = 0x00,
		IconError = 0x10,
		IconExclamation = 0x30,
		IconInformation = 0x40
	}
}
