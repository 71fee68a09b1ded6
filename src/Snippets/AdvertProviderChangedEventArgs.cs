/*
 * Carries the identifier of a newly selected advert provider to event handlers.
 */
using System;

namespace Snippets
{
	public class AdvertProviderChangedEventArgs : EventArgs
	{
		public string providerID
		{
			get;
			set;
		}
		
		public AdvertProviderChangedEventArgs(string newProviderID)
		{
			providerID = newProviderID;
		}
	}
}
