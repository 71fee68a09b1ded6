/*
 * Receives the store's install-referrer broadcast, keeps the referrer string in a static field and
 * logs it with the anonymous user id through NetSend.debugLog. A missing or empty referrer is
 * logged as NO_REFERRER_SET, while null extras log a separate message and leave the field empty.
 */
using System.Text;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace Snippets
{
	[BroadcastReceiver, IntentFilter(new [] {"com.android.vending.INSTALL_REFERRER"})]
	public class ReferrerCatcher : BroadcastReceiver
	{
		static string referrer = "";
		
		public override void OnReceive (Context context, Intent intent)
		{
			referrer = "";
			var extras = intent.Extras;
			if (extras != null)
			{
				referrer = extras.GetString("referrer");
				if (string.IsNullOrEmpty (referrer)) {
					referrer = "NO_REFERRER_SET";				
				}
				string infoToSend = string.Format ("referrer {0} , User {1}", referrer, TordeNo.g.anonymousUserId);
                TordeNo.Networking.NetSend.debugLog(-1, infoToSend);
			}	
			else
			{
				TordeNo.Networking.NetSend.debugLog(-1, "Null extras on referrer");
			}
		}
	}
}
