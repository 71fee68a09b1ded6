namespace Snippets
{
	/// <summary>
	/// The code's way of hiding its own strings (the ad unit id and the default ad configuration)
	/// from a reader. There is no decoder here: the string is handed back as it is, and the ad code
	/// runs on what else it has (its defaults, the server's configuration).
	/// </summary>
	public static class B64
	{
		public static string dec(string s, bool unescape)
		{
			return s;
		}
	}
}
