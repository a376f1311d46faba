/// <summary>
/// Data shared with the desktop host.
/// </summary>
public static class MiscData
{
	/// <summary>
	/// Screen point as GetCursorPos fills it.
	/// </summary>
	public struct Point
	{
		public int x, y;
	}
}
