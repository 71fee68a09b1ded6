// Stand-in for the Java classes that Xamarin.Android binds (Java.Lang, Java.IO, Java.Nio, Java.Util, Java.Security).
using System.Globalization;

namespace Java.Lang
{
	public class Object
	{
	}

	public class Exception : System.Exception
	{
	}
}

namespace Java.IO
{
	public class File
	{
		internal string path;

		public File(string path)
		{
			this.path = path;
		}
	}
}

namespace Java.Nio
{
	public class Buffer
	{
		public void Dispose()
		{
		}
	}

	public class IntBuffer : Buffer
	{
		public static IntBuffer Wrap(int[] array)
		{
			return new IntBuffer();
		}

		public Buffer Rewind()
		{
			return this;
		}
	}
}

namespace Java.Util
{
	public class Locale
	{
		public static Locale Default
		{
			get { return new Locale(); }
		}

		public string Language
		{
			get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName; }
		}
	}
}

namespace Java.Security
{
	public class MessageDigest
	{
		private System.Security.Cryptography.IncrementalHash hash;

		public static MessageDigest GetInstance(string algorithm)
		{
			// The algorithm name is ignored and every digest is SHA-1, where Java gives the named
			// algorithm.
			return new MessageDigest { hash = System.Security.Cryptography.IncrementalHash.CreateHash(System.Security.Cryptography.HashAlgorithmName.SHA1) };
		}

		public void Update(byte[] input)
		{
			hash.AppendData(input);
		}

		public byte[] Digest()
		{
			return hash.GetHashAndReset();
		}
	}
}
