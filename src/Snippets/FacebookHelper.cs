/*
 * Drives Facebook login and Graph requests on Android through the Facebook binding. A login button
 * is placed off-screen with zero size and receives the session callback. authenticate clicks that
 * button from code, and session changes or activity results then set the inherited status and
 * accessToken and call checkAuthentication. createStealthFacebookButton has to run before
 * authenticate, because the button field is set only there. Score and feed posts run
 * asynchronously on the active session with empty callbacks, while sharing goes through a dialog
 * handed to the activity.
 */
using System;
using System.Collections.Generic;
using Java.Security;
using Android.App;
using Android.Util;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TordeNo;
using Android.Graphics;
using Java.Lang;
using Exception = System.Exception;
using String = System.String;
using Signature = Android.Content.PM.Signature;
using Thread = System.Threading.Thread;
using ThreadStart = System.Threading.ThreadStart;
using Xamarin;
using Xamarin.FacebookBinding.Widget;
using Xamarin.FacebookBinding;
using Xamarin.FacebookBinding.Model;

namespace Snippets
{
	namespace Facebook
	{
		public class FacebookHelper : FacebookHelperBase
		{
			LoginButton facebookLoginButton;
			MyStatusCallback myStatusCallback;
			
			/// <summary>
			/// Stores the app id in the inherited facebookAppId and creates the single status
			/// callback bound to this helper. getStatusCallback returns that callback, and the
			/// login button uses it.
			/// </summary>
			public FacebookHelper(String appID)
			{
				facebookAppId = appID;
				myStatusCallback = new MyStatusCallback(this);
			}
			
			public MyStatusCallback getStatusCallback()
			{
				return myStatusCallback;
			}
			
			public void createStealthFacebookButton(Context context, FrameLayout layout, string facebookAppID)
			{
				facebookLoginButton = new LoginButton(context);
				facebookLoginButton.SetApplicationId(facebookAppID);
				facebookLoginButton.SetReadPermissions(new List<string> {"user_about_me", "friends_games_activity" });
				
				facebookLoginButton.SessionStatusCallback = myStatusCallback;
				
				// The zero size and the -512 offsets keep the button out of view while it stays in
				// the layout, so authenticate can still call PerformClick on it.
				ViewGroup.LayoutParams p = new ViewGroup.LayoutParams(0, 0);

				facebookLoginButton.SetX(-512);
				facebookLoginButton.SetY(-512);
				
				layout.AddView(facebookLoginButton, p);
			}
			String facebookId = String.Empty;
			String facebookScrt	= String.Empty;
			
			/// <summary>
			/// An exception, Closed or ClosedLoginFailed each set status to require full
			/// authentication. CreatedTokenLoaded, Opened and OpenedTokenUpdated mark the session
			/// authenticated, copy its token and run checkAuthentication. Any other state leaves
			/// status as it was.
			/// </summary>
			public void OnSessionStateChange(Session session, SessionState state, Java.Lang.Exception e) {
				
				if (e!=null) {
					// something gone bad! :)
					status = FacebookAuthenticationStatus.RequiresFullAuthentication;
					return;
				}
				
				if (state == SessionState.Closed || state == SessionState.ClosedLoginFailed) {
					status = FacebookAuthenticationStatus.RequiresFullAuthentication;
					return;
				}
				
				if (state == SessionState.CreatedTokenLoaded || state==SessionState.Opened || state == SessionState.OpenedTokenUpdated) {
					status = FacebookAuthenticationStatus.Authenticated;
					accessToken = session.AccessToken;
					checkAuthentication();
				}
			}
			
			/// <summary>
			/// Opens a requests dialog on the active session with a fixed message and title; the
			/// Complete handler does nothing.
			/// </summary>
			public void inviteFriendsUI()
			{
				Bundle parameters = new Bundle();
				parameters.PutString("message", "Hey! Get SuperDuck and lend me a hand beating all the levels!");
				parameters.PutString("title", "SuperDuck!");
				
				WebDialog composer = new WebDialog.RequestsDialogBuilder(g.activity, Session.ActiveSession, parameters)
						.Build();
				composer.Complete += (sender, e) => {
					
				};
				composer.Show();
			}
			
			///////////////////////////////////////////////////////////
			
			public void authenticate()
			{
				// Status is reset before the click, so it stays at full authentication until a
				// callback changes it. A null button or a failing click ends in the catch.
				status = FacebookAuthenticationStatus.RequiresFullAuthentication;
				
				try
				{
					facebookLoginButton.PerformClick();				
				}
				catch(Exception e)
				{
				   cpp.unused(e);
				}
			}
			
			protected override void showMessageOnDebug(string msg)
			{
				Toast.MakeText(g.activity, msg, ToastLength.Long).Show();
			}
			
			/// <summary>
			/// Ok reads the token from the AccessToken extra and checks it, and Canceled requires
			/// full authentication. Any other result code changes nothing. requestCode is not read,
			/// and the method returns true in every case.
			/// </summary>
			public bool androidActivityResult(int requestCode, Result resultCode, Intent data)
			{
				switch (resultCode)
				{
					case Result.Ok:
					{
						accessToken = data.GetStringExtra("AccessToken");
						checkAuthentication();
					}	
					break;
					
					case Result.Canceled:
					{
						status = FacebookAuthenticationStatus.RequiresFullAuthentication;
					}
					break;
				}
				return true;
			}
			
			public void logout()
			{
			    // Clears only the locally stored token and status; the active session object is
			    // not touched here.
			    accessToken = "";
				status = FacebookAuthenticationStatus.RequiresFullAuthentication;
			}	
			
			/// <summary>
			/// Posts the score to me/scores asynchronously. The response callback is empty, and any
			/// exception while building or starting the request is swallowed.
			/// </summary>
			public void postScore(int score)
			{
				try
				{
					Bundle parameters = new Bundle();
					parameters.PutInt("score", score);
					Request request = new Request(
						Session.ActiveSession, 
						"me/scores",
						parameters, 
						HttpMethod.Post,
						(Request.ICallback)(new RequestCallback( 
									(Response resp) => 
							{
							})
					));
					request.ExecuteAsync();
				}
				catch {}
			}

			/// <summary>
			/// Posts a message with a link to me/feed in the same fire-and-forget way as postScore.
			/// </summary>
			public void postMessage(string message, string link)
			{
				try
				{
					Bundle parameters = new Bundle();
					parameters.PutString("link", link);
					parameters.PutString("message", message);
					Request request = new Request(
						Session.ActiveSession, 
						"me/feed",
					    parameters, 
						HttpMethod.Post,
						(Request.ICallback)(new RequestCallback( (Response resp) => {})));
					request.ExecuteAsync();
				}
				catch {}
			}
			
			public void openFacebookPage(string pageID)
			{
				Tools.openBrowser("http://m.facebook.com/" + pageID);
			}
			
			/// <summary>
			/// Builds a share dialog from the link, description and picture, then hands it to the
			/// activity's facebookUiHelperTrack instead of showing it here.
			/// </summary>
			public void shareFacebookPage(string page, string description, string icon)
			{
				TordeNo.Activity1 a = g.activity;
				FacebookDialog facebookDialog =
				            new FacebookDialog.ShareDialogBuilder(a)
				            .SetDescription(description)
				            .SetLink(page)
							.SetPicture(icon)
				            .Build();
				a.facebookUiHelperTrack(facebookDialog);
			}
			
			/// <summary>
			/// For each signing certificate of the named package, logs the Base64 of its SHA-1
			/// digest at error level under tag KH. A missing package or a digest failure ends in
			/// the catch.
			/// </summary>
			public void getFacebookKeyHash(PackageManager packageManager)
			{
			    try
			    {
			        PackageInfo info = packageManager.GetPackageInfo("elvolix.pacfarm", PackageInfoFlags.Signatures);
			        foreach (Signature signature in info.Signatures)
			        {
			            MessageDigest md = MessageDigest.GetInstance("SHA");
			
			            md.Update(signature.ToByteArray());
			            Log.Error("KH", Base64.EncodeToString(md.Digest(), Base64Flags.Default));
			        }
			    }
			    catch(Exception e)
			    {
					cpp.unused(e);
			    }
			}
			
		}
	}
}
