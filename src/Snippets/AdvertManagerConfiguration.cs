/*
 * Holds an advert string with a default fallback; setAdvertString returns whether it accepted a
 * new value.
 */
namespace Snippets
{
    public class AdvertManagerConfiguration
	{
		public string defaultAdvertString;
		public string advertString;
		
		public AdvertManagerConfiguration ()
		{
		}
		
		public void setDefaultAdvertString(string _defaultAdvertString)
		{
			this.defaultAdvertString = _defaultAdvertString;
		}
		
		public bool setAdvertString(string _adString)
		{
			if (string.IsNullOrWhiteSpace(_adString))
			{
				return false;
			}
			// Compares with the effective value, so a string equal to the active default is
			// rejected.
			if (_adString == getAdvertString())
			{
				return false;
			}
			this.advertString = _adString;
			return true;
		}
		
		public string getAdvertString()
		{
			if (string.IsNullOrEmpty (this.advertString))
			{
				return this.defaultAdvertString;
			}
			return this.advertString;
		}
		
		
	}
}
