using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;

namespace Snippets
{
	public static class GZipTools
	{
		/// <summary>
		/// The header buffer is static and shared, so concurrent calls can overwrite each other's
		/// bytes.
		/// </summary>
		static byte[] header = new byte[3];

		/// <summary>
		/// Checks for the gzip magic bytes 1F 8B followed by method 08; the position is left at 0
		/// afterwards.
		/// </summary>
		public static bool isCompressedStream(MemoryStream ms)
		{
			if (ms == null)
				return false;

			ms.Seek(0, SeekOrigin.Begin);
			int read = ms.Read(header, 0, 3);
			ms.Seek(0, SeekOrigin.Begin);

			if (read < 3)
				return false;

			if (header[0] != 0x1F)
				return false;
			if (header[1] != 0x8B)
				return false;
			if (header[2] != 0x08)
				return false;

			return true;
		}

		/// <summary>
		/// Input that is already gzip is returned as is; on failure the original stream comes back
		/// uncompressed, or with throwOnError set an exception is thrown.
		/// </summary>
		public static MemoryStream getCompressedStream(MemoryStream ms, bool throwOnError = false)
		{
			if (isCompressedStream(ms))
				return ms;

			MemoryStream msCompressed = new MemoryStream();
			try
			{
				ms.Seek(0, SeekOrigin.Begin);
				using (GZipStream stream = new GZipStream(msCompressed, CompressionMode.Compress))
					ms.CopyTo(stream);

				return new MemoryStream(msCompressed.ToArray());
			}
			catch
			{
				if (throwOnError)
					throw new Exception("Wrong compression");
				return ms;
			}
		}

		/// <summary>
		/// Data that is not gzip passes through unchanged, so plain and compressed files can be
		/// read the same way.
		/// </summary>
		public static MemoryStream getDecompressedStream(MemoryStream ms, bool throwOnError = false)
		{
			if (ms == null)
				return null;

			if (!isCompressedStream(ms))
				return ms;

			MemoryStream msUncompressed = new MemoryStream();
			try
			{
				ms.Seek(0, SeekOrigin.Begin);
				// The GZipStream leaves ms open, so when decompression fails the original stream
				// can be returned.
				using (GZipStream stream = new GZipStream(ms, CompressionMode.Decompress, true))
					stream.CopyTo(msUncompressed);

				return new MemoryStream(msUncompressed.ToArray());
			}
			catch
			{
				if (throwOnError)
					throw new Exception("Wrong uncompressiong");
				return ms;
			}
		}
	}
}
