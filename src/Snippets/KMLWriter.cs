using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Snippets
{
	/// <summary>
	/// Writes KML (the format KMLReader describes) at the stream's current position. Everything it
	/// writes is UTF-8 text except the raw bytes given to writeBinaryProperty.
	/// </summary>
	public class KMLWriter
	{
		Stream stream;
		int tabLevel;

		public KMLWriter()
		{
		}

		public KMLWriter(Stream s)
		{
			stream = s;
		}

		public void setOutputStream(Stream s)
		{
			stream = s;
		}

		public Stream getStream()
		{
			return stream;
		}

		public void incTabLevel()
		{
			tabLevel++;
		}

		public void decTabLevel()
		{
			tabLevel--;
		}

		/// <summary>
		/// A property with no value: "key" opens a block and "/key" closes it.
		/// </summary>
		public void writeProperty(string key)
		{
			writeText(new string('\t', tabLevel) + "{" + key + "}\n");
		}

		public void writeProperty(string key, int value)
		{
			writeText(new string('\t', tabLevel) + "{" + key + "}" + value.ToString(CultureInfo.InvariantCulture) + "\n");
		}

		/// <summary>
		/// A value holding a line break is written with its size, since a text value ends at one.
		/// </summary>
		public void writeProperty(string key, string value)
		{
			if (value.Contains("\n"))
				writeBinaryProperty(key, value);
			else
				writeText(new string('\t', tabLevel) + "{" + key + "}" + value + "\n");
		}

		public void writeBinaryProperty(string key, string text)
		{
			writeBinaryProperty(key, Encoding.UTF8.GetBytes(text));
		}

		public void writeBinaryProperty(string key, byte[] data)
		{
			writeText(new string('\t', tabLevel) + "{" + key + ":" + data.Length.ToString(CultureInfo.InvariantCulture) + "}");
			stream.Write(data, 0, data.Length);
			writeText("\n");
		}

		/// <summary>
		/// Stores the object's XmlSerializer text (UTF-8) as a sized value.
		/// </summary>
		public void writeSerializedProperty(string key, object o)
		{
			MemoryStream ms = new MemoryStream();
			using (XmlWriter xw = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
				new XmlSerializer(o.GetType()).Serialize(xw, o);
			writeBinaryProperty(key, ms.ToArray());
		}

		void writeText(string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s);
			stream.Write(b, 0, b.Length);
		}
	}
}
