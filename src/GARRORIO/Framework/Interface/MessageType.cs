namespace GARRORIO.Framework.Interface
{
	/// <summary>
	/// Levels of the messages sent through MessageEvent (cast to int): 1 a status line, 2 a line
	/// under it, 3 a detail under that; two names for one level share its value.
	/// </summary>
	public enum MessageType
	{
		status = 1,
		Info = status,
		InfoMessage = status,
		ExtendedInfoMessage = 2,
		Warning = ExtendedInfoMessage,
		DebugMessage = 3,
		Error = DebugMessage
	}
}
