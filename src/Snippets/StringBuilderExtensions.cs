using System.Text;

namespace Snippets
{
	/// <summary>
	/// Formatting of ints into a StringBuilder without making garbage every frame.
	/// </summary>
	public static class StringBuilderExtensions
	{
		/// Understands {0} and {0:00}, {0:000} (zero padded to that many digits).
		public static StringBuilder ConcatFormat(this StringBuilder sb, string format, int arg0)
		{
			return sb.ConcatFormat(format, arg0, 0);
		}

		/// Understands {0}, {1} and {n:00}, {n:000} (zero padded to that many digits).
		public static StringBuilder ConcatFormat(this StringBuilder sb, string format, int arg0, int arg1)
		{
			int i = 0;
			while (i < format.Length)
			{
				char c = format[i++];
				if (c != '{')
				{
					sb.Append(c);
					continue;
				}
				int arg = format[i++] - '0';
				int digits = 0;
				if (format[i] == ':')
					for (i++; format[i] == '0'; i++)
						digits++;
				i++;
				concatInt(sb, arg == 0 ? arg0 : arg1, digits);
			}
			return sb;
		}

		static void concatInt(StringBuilder sb, long value, int digits)
		{
			if (value < 0)
			{
				sb.Append('-');
				value = -value;
			}
			int length = 1;
			for (long v = value; v >= 10; v /= 10)
				length++;
			for (; digits > length; digits--)
				sb.Append('0');
			int start = sb.Length;
			sb.Append('0', length);
			for (int p = start + length - 1; p >= start; p--)
			{
				sb[p] = (char)('0' + value % 10);
				value /= 10;
			}
		}
	}
}
