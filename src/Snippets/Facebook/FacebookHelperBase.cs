/*
 * Wraps Facebook SDK calls for Android behind managed callbacks. Three small adapter classes turn
 * C# delegates into the Java listener objects the SDK requests need, and MyStatusCallback forwards
 * session changes to a FacebookHelper. FacebookHelperBase keeps the login status and current user,
 * reports login results through facebookLoginEvent, and fetches friends and their scores into a
 * shared list of FacebookUserData. The friend list starts with the currentUser that
 * checkAuthentication sets.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using System.Threading.Tasks;
using Org.Json;
using Xamarin.FacebookBinding;
using Xamarin.FacebookBinding.Model;
using Xamarin.FacebookBinding.Widget;

namespace Snippets.Facebook
{	
	/// <summary>
	/// Each adapter derives from Java.Lang.Object so the SDK can call it; a null action makes the
	/// callback do nothing.
	/// </summary>
	class GraphUserListCallback : Java.Lang.Object, Xamarin.FacebookBinding.Request.IGraphUserListCallback 
	{
		Action<IList<IGraphUser>, Response> action;
		
		public GraphUserListCallback (Action<IList<IGraphUser>, Response> myAction)
		{
			this.action = myAction;
		}
		
		public void OnCompleted (IList<IGraphUser> userList, Response response)
		{
			if (action != null) {
				action(userList, response);
			}
		}
	}
	
	class GraphUserCallback : Java.Lang.Object, Xamarin.FacebookBinding.Request.IGraphUserCallback
	{
		Action<IGraphUser, Response> action;
		
		public GraphUserCallback (Action<IGraphUser, Response> myAction)
		{
			this.action = myAction;
		}
		
		public void OnCompleted (IGraphUser user, Response response)
		{
			if (action != null) {
				action(user, response);
			}
		}
	}

	class RequestCallback : Java.Lang.Object, Xamarin.FacebookBinding.Request.ICallback
	{
		Action<Response> action;
		
		public RequestCallback (Action<Response> act)
		{
			this.action = act;
		}
		
		public void OnCompleted (Response response)
		{
			if (action != null) {
				action(response);
			}
		}
	}
	
	public abstract class FacebookHelperBase
	{
		public FacebookAuthenticationStatus status;
		protected FacebookUserData currentUser;
		
        protected string facebookAppId;

        /// <summary>
        /// Backed by the shared config object, so the token is read from and written to
        /// TordeNo.g.cfg rather than kept in this helper.
        /// </summary>
        protected string accessToken
        {
            get
            {
                return TordeNo.g.cfg.facebookAccessToken;
            }
            set
            {
                TordeNo.g.cfg.facebookAccessToken = value;
            }
        }

        public delegate void FacebookHelperLogin(FacebookAuthenticationStatus status, FacebookUserData user);
        public event FacebookHelperLogin facebookLoginEvent;
        protected abstract void showMessageOnDebug(string msg);

		/// <summary>
		/// Results come only through facebookLoginEvent: at once with RequiresFullAuthentication
		/// when no token is stored, otherwise later from the me-request callback with Authenticated
		/// and the user, or RequiresFullAuthentication with null if building the user or starting
		/// the request throws. Being async void, it cannot be awaited, so the event is the only
		/// signal.
		/// </summary>
		public async void checkAuthentication()
		{
			status = FacebookAuthenticationStatus.Undecided;
			if (string.IsNullOrEmpty(accessToken))
			{
				status = FacebookAuthenticationStatus.RequiresFullAuthentication;
				if (facebookLoginEvent != null)
					facebookLoginEvent(status, null);
			}
			else
			{
				try
				{
                    var session = Xamarin.FacebookBinding.Session.ActiveSession;
					Request.NewMeRequest(session, new GraphUserCallback((user, resp) =>
					{
						try
						{
							currentUser = new FacebookUserData();
							currentUser.name = user.Name;
							currentUser.id = user.Id;
							
							status = FacebookAuthenticationStatus.Authenticated;
							if (facebookLoginEvent != null)
								facebookLoginEvent(status, currentUser);
						}
						catch (Exception eee)
						{
							// A listener failing on the Authenticated notice has had its one notice.
							if (status == FacebookAuthenticationStatus.Authenticated)
								return;
							status = FacebookAuthenticationStatus.RequiresFullAuthentication;
							if (facebookLoginEvent != null)
								facebookLoginEvent(status, null);
						}
					})).ExecuteAsync();
				}
				catch (Exception eee)
				{
					status = FacebookAuthenticationStatus.RequiresFullAuthentication;
					if (facebookLoginEvent != null)
						facebookLoginEvent(status, null);
				}
				await Tools.doNothingAsync ();
			}
		}
		
		/// <summary>
		/// Hands resultCallback null when the active session is not open or building the request
		/// throws; otherwise the callback later receives currentUser followed by one entry per
		/// friend with id and name. Exceptions inside that later callback are outside this try
		/// block.
		/// </summary>
		public async Task getFriendList(Action<List<FacebookUserData>> resultCallback)
		{
			try
			{
	            var session = Session.ActiveSession;
	            if (!session.State.IsOpened)
	            {
	                resultCallback(null);
	                return;
	            }
				Request request = Request.NewMyFriendsRequest(session, new GraphUserListCallback((list, resp) =>
				{
					var newlist = new List<FacebookUserData>();
					// Added even when null, so index 0 is always whatever checkAuthentication left
					// in currentUser.
					newlist.Add (currentUser);
					if (list != null)
					{
						foreach (IGraphUser f in list)
						{
							var uu = new FacebookUserData();
							uu.id = f.Id;
							uu.name = f.Name;
							newlist.Add(uu);
						}
					}
					if (resultCallback != null)
						resultCallback(newlist);
				}));
				Android.OS.Bundle parameters = new Android.OS.Bundle ();
				// Restricts the response to the id, name and picture fields.
				parameters.PutString ("fields", "id,name,picture");
				request.Parameters = parameters;
				request.ExecuteAsync ();
			}
			catch (Exception eee)
			{
				CrashReportHelper.reportUnhandledException(eee);
                showMessageOnDebug(eee.Message);
				resultCallback(null);
			}
			await Tools.doNothingAsync ();
		}

		/// <summary>
		/// Linear search by id; with duplicate ids the first entry wins, and a missing id gives
		/// null.
		/// </summary>
		private FacebookUserData getUserFromList(List<FacebookUserData> list, string id)
		{
			foreach (FacebookUserData u in list)
			{
				if (u.id == id)
				{
					return u;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the response's data array and, for each entry whose user id matches a list member,
		/// sets that member's score from the entry's score string via cpp.atoi. Entries with no
		/// matching member are skipped, members absent from the response keep their previous score,
		/// and exceptions reach the caller's catch.
		/// </summary>
		private void processFriendScores(List<FacebookUserData> list, Response resp)
		{
			JSONArray data = resp.GraphObject.InnerJSONObject.GetJSONArray("data");
			
			for (int i = 0; i < data.Length(); i++)
			{
				JSONObject person = data.GetJSONObject(i);
				
				if (person != null)
				{
					string scoreStr = person.GetString("score");
				
					JSONObject user = person.GetJSONObject("user");
					
					if (user != null)
					{
				
						string userFaceBookId = user.GetString("id");
						
						if (userFaceBookId != null)
						{
							
							FacebookUserData friend = getUserFromList(list, userFaceBookId);

							if (friend != null)
							{
								friend.score = cpp.atoi (scoreStr);
							}
					
						}
					}
				}
			}
		}

        /// <summary>
        /// Updates scores in place on the given list objects, then calls resultCallback with no
        /// arguments, either from the request callback after processing or from the catch when
        /// building or starting the request throws.
        /// </summary>
        public async Task getFriendScores(List<FacebookUserData> list, Action resultCallback)
        {
            try
            {
				Request request = new Request(Session.ActiveSession, string.Format ("{0}/scores", facebookAppId), null, HttpMethod.Get);
				request.Callback = new RequestCallback((resp) =>
                {
                    try
                    {
						processFriendScores(list, resp);
                    }
                    catch (Exception eee)
                    {
                        CrashReportHelper.reportUnhandledException(eee);
                        showMessageOnDebug(eee.Message);
                    }
                    
                    // Even if there was an exception, let the caller know we're done
                    resultCallback();
                });
				request.ExecuteAsync ();
            }
            catch (Exception eee)
            {
                CrashReportHelper.reportUnhandledException(eee);
                showMessageOnDebug(eee.Message);
                resultCallback();
            }
            await Tools.doNothingAsync();
        }

		/// <summary>
		/// The HTTPS form appends the stored access token to the picture address while the HTTP
		/// form leaves it out; both insert userID and type unescaped.
		/// </summary>
		public string getImageURL(string userID, string type, bool https)
		{
			if (https) {
				return string.Format ("https://graph.facebook.com/{0}/picture?type={1}&access_token={2}", userID, type, accessToken);
			} else {
				return "http://graph.facebook.com/" + userID + "/picture?type=" + type;
			}
		}
	}

	public class MyStatusCallback : Java.Lang.Object, Xamarin.FacebookBinding.Session.IStatusCallback
	{
		FacebookHelper owner;
		public MyStatusCallback(FacebookHelper owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Forwards every session state change, with its exception, to the owning FacebookHelper's
		/// OnSessionStateChange.
		/// </summary>
		public void Call (Xamarin.FacebookBinding.Session session, SessionState state, Java.Lang.Exception exception)
		{
			owner.OnSessionStateChange (session, state, exception);
		}
	}
	
}
