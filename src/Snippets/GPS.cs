/*
 * Location queries that always report no fix: hasCorrectLocation returns false and both
 * coordinates return zero.
 */
namespace Snippets
{
	class GPS
	{
		public static void initialize(bool _disableOnCorrectData)
		{
			
		}

		public static bool hasCorrectLocation()
		{
			return false;
		}

		public static double getLongitude()
		{
			return 0f;
		}

		public static double getLatitude()
		{
			return 0f;
		}
	}
}
