// Stand-in for Org.Json (Android's JSON classes), over System.Text.Json; only Facebook scores read it.
using System.Text.Json;

namespace Org.Json
{
	public class JSONObject
	{
		private JsonElement e;

		public JSONObject(JsonElement e)
		{
			this.e = e;
		}

		public JSONArray GetJSONArray(string name)
		{
			return new JSONArray(e.GetProperty(name));
		}

		public JSONObject GetJSONObject(string name)
		{
			return new JSONObject(e.GetProperty(name));
		}

		public string GetString(string name)
		{
			// A missing name throws KeyNotFoundException here, where Android throws JSONException.
			return e.GetProperty(name).ToString();
		}
	}

	public class JSONArray
	{
		private JsonElement e;

		public JSONArray(JsonElement e)
		{
			this.e = e;
		}

		public int Length()
		{
			return e.GetArrayLength();
		}

		public JSONObject GetJSONObject(int index)
		{
			return new JSONObject(e[index]);
		}
	}
}
