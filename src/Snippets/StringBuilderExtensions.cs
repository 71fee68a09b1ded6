using System.Text;

namespace Snippets
{
	/// <summary>
	/// Formatting of ints into a StringBuilder ({0}, {1}, {0:00}, {0:000}), as String.Format does.
	/// </summary>
	public static class StringBuilderExtensions
	{
		public static StringBuilder ConcatFormat(this StringBuilder sb, string format, int arg0)
		{
			return sb.AppendFormat(format, arg0);
		}

		public static StringBuilder ConcatFormat(this StringBuilder sb, string format, int arg0, int arg1)
		{
			return sb.AppendFormat(format, arg0, arg1);
		}
	}
}
