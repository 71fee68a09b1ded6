// Stand-in for Android.Net.Uri: a plain holder of an address.
namespace Android.Net
{
	public class Uri
	{
		private string text;

		public static Uri Parse(string uriString)
		{
			return new Uri { text = uriString };
		}

		public static Uri FromFile(Java.IO.File file)
		{
			return new Uri { text = "file://" + file.path };
		}

		public override string ToString()
		{
			return text;
		}
	}
}
