namespace Snippets
{
	/// <summary>
	/// Reads little-endian values from a byte array in order.
	/// </summary>
	public class ByteStream
	{
		byte[] data;
		int pos;

		public ByteStream()
		{
		}

		public ByteStream(byte[] _data)
		{
			data = _data;
		}

		public byte readU8()
		{
			return data[pos++];
		}

		public ushort readU16()
		{
			ushort v = (ushort)(data[pos] | (data[pos + 1] << 8));
			pos += 2;
			return v;
		}
	}
}
