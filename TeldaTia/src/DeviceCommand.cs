namespace TeldaTia
{
	/// <summary>
	/// The frame's answers that DeviceManage takes from BellalioSoap's event queue. The native code
	/// uses the same numbers.
	/// </summary>
	public enum DeviceCommand
	{
		SET_FILE = 1,
		DELETE_ALL_FILES = 2,
		CANCEL_TRANSMIT = 3,
		SET_GUI_LOCK = 4,
		REL_GUI_LOCK = 5,
		GET_SPACE_INFO = 6,
		TX_STATUS = 7
	}
}
