using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Snippets
{
	/// <summary>
	/// Reads KML one property at a time. "{key}value\n" is a text property whose value runs to the
	/// end of the line; "{key:N}" is followed by exactly N raw bytes and "\n"; "{key}" with no value
	/// opens a block that "{/key}" closes (the reader returns both as plain headers). Leading tabs
	/// are indentation.
	/// </summary>
	public class KMLReader
	{
		byte[] data = new byte[0];
		int pos;
		int valueStart;
		int valueSize;
		bool valuePending;
		// Set by readHeader for "{key:N}" values; KMLTree keeps those as byte[].
		internal bool binaryValue;

		public KMLReader()
		{
		}

		public KMLReader(Stream s)
		{
			setInputStream(s);
		}

		/// <summary>
		/// Reads from the stream's current position to its end.
		/// </summary>
		public void setInputStream(Stream s)
		{
			MemoryStream ms = new MemoryStream();
			s.CopyTo(ms);
			data = ms.ToArray();
			pos = 0;
			valuePending = false;
		}

		public KMLReaderStatus readHeader(out string key)
		{
			int size;
			return readHeader(out key, out size);
		}

		/// <summary>
		/// size is the byte length of the value. A value the caller did not read is skipped.
		/// </summary>
		public KMLReaderStatus readHeader(out string key, out int size)
		{
			key = null;
			size = 0;
			skip();

			while (pos < data.Length && (data[pos] == '\t' || data[pos] == ' ' || data[pos] == '\r' || data[pos] == '\n'))
				pos++;
			if (pos >= data.Length)
				return KMLReaderStatus.Eof;

			int end = Array.IndexOf(data, (byte)'}', pos);
			if (data[pos] != '{' || end < 0)
				return KMLReaderStatus.Error;

			key = Encoding.UTF8.GetString(data, pos + 1, end - pos - 1);
			valueStart = end + 1;

			int colon = key.LastIndexOf(':');
			binaryValue = colon >= 0 && int.TryParse(key.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out size);
			if (binaryValue)
			{
				key = key.Substring(0, colon);
				if (size > data.Length - valueStart)
					return KMLReaderStatus.Error;
			}
			else
			{
				int eol = Array.IndexOf(data, (byte)'\n', valueStart);
				size = (eol < 0 ? data.Length : eol) - valueStart;
			}

			valueSize = size;
			valuePending = true;
			return KMLReaderStatus.Ok;
		}

		/// <summary>
		/// Discards the value of the last header.
		/// </summary>
		public void skip()
		{
			if (valuePending)
				pos = valueStart + valueSize;
			valuePending = false;
		}

		/// <summary>
		/// Copies up to size bytes of the current value into buf and returns how many it copied.
		/// </summary>
		public int readBinaryData(byte[] buf, int size)
		{
			int n = Math.Min(size, valueSize);
			Buffer.BlockCopy(data, valueStart, buf, 0, n);
			skip();
			return n;
		}

		public string readString()
		{
			byte[] b = new byte[valueSize];
			readBinaryData(b, valueSize);
			return Encoding.UTF8.GetString(b);
		}

		public int readInteger()
		{
			return cpp.atoi(readString());
		}

		public bool readBool()
		{
			return isTrue(readString());
		}

		/// <summary>
		/// The value as the XmlSerializer text of an object of type t; null if it is not one.
		/// </summary>
		public object readSerializedProperty(Type t)
		{
			byte[] b = new byte[valueSize];
			readBinaryData(b, valueSize);
			return deserialize(b, t);
		}

		internal static bool isTrue(string s)
		{
			return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
		}

		internal static object deserialize(byte[] xml, Type t)
		{
			try
			{
				return new XmlSerializer(t).Deserialize(new MemoryStream(xml));
			}
			catch
			{
				return null;
			}
		}
	}
}
