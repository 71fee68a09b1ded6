// Stand-in for the Facebook SDK binding (Xamarin.FacebookBinding, .Widget, .Model): sign-in for one local user.
// No session until the game's hidden login button is clicked; then "me" is that user, friends and scores are
// empty lists, and score and feed posts succeed and are printed. Callbacks are called at once, on the caller's thread.
using System;
using System.Collections.Generic;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.OS;
using Org.Json;
using Xamarin.FacebookBinding.Model;
using Xamarin.FacebookBinding.Widget;

namespace Xamarin.FacebookBinding
{
	public class Session
	{
		public interface IStatusCallback
		{
			void Call(Session session, SessionState state, Java.Lang.Exception exception);
		}

		// Set by the login button's click; null until then.
		public static Session ActiveSession { get; internal set; }

		/// <summary>
		/// A fixed token, not one granted by a login as in the SDK.
		/// </summary>
		public string AccessToken { get; } = "local";

		/// <summary>
		/// Always Opened, even for a session made by hand; the SDK's session moves from created to
		/// opened to closed.
		/// </summary>
		public SessionState State { get; } = SessionState.Opened;

		internal IGraphUser user = new LocalUser();
	}

	public class SessionState
	{
		public static readonly SessionState Closed = new SessionState(false);
		public static readonly SessionState ClosedLoginFailed = new SessionState(false);
		public static readonly SessionState CreatedTokenLoaded = new SessionState(false);
		public static readonly SessionState Opened = new SessionState(true);
		public static readonly SessionState OpenedTokenUpdated = new SessionState(true);

		public bool IsOpened { get; }

		private SessionState(bool opened)
		{
			IsOpened = opened;
		}
	}

	public enum HttpMethod
	{
		Get,
		Post
	}

	public class Request
	{
		public interface ICallback
		{
			void OnCompleted(Response response);
		}

		public interface IGraphUserCallback
		{
			void OnCompleted(IGraphUser user, Response response);
		}

		public interface IGraphUserListCallback
		{
			void OnCompleted(IList<IGraphUser> users, Response response);
		}

		private Session session;
		private string graphPath;
		private HttpMethod method;
		private IGraphUserCallback userCallback;
		private IGraphUserListCallback userListCallback;

		public Bundle Parameters { get; set; }

		public ICallback Callback { get; set; }

		public Request(Session session, string graphPath, Bundle parameters, HttpMethod httpMethod) : this(session, graphPath, parameters, httpMethod, null)
		{
		}

		public Request(Session session, string graphPath, Bundle parameters, HttpMethod httpMethod, ICallback callback)
		{
			this.session = session;
			this.graphPath = graphPath;
			this.method = httpMethod;
			Parameters = parameters;
			Callback = callback;
		}

		public static Request NewMeRequest(Session session, IGraphUserCallback callback)
		{
			return new Request(session, "me", null, HttpMethod.Get) { userCallback = callback };
		}

		public static Request NewMyFriendsRequest(Session session, IGraphUserListCallback callback)
		{
			return new Request(session, "me/friends", null, HttpMethod.Get) { userListCallback = callback };
		}

		// Without an open session a request fails: no user, no list, no graph object.
		public void ExecuteAsync()
		{
			// Only the session's state decides the result: every GET gets an empty data list
			// whatever its path, where the SDK fetches that path from the server.
			bool open = session != null && session.State.IsOpened;
			Response response = new Response();
			if (open && method == HttpMethod.Get)
				response.GraphObject = new GraphObject("{\"data\":[]}");
			if (open && graphPath == "me/scores")
				Console.WriteLine("facebook: posted me/scores score=" + Parameters.GetString("score"));
			if (open && graphPath == "me/feed")
				Console.WriteLine("facebook: posted me/feed message=" + Parameters.GetString("message") + " link=" + Parameters.GetString("link"));

			if (userCallback != null)
				userCallback.OnCompleted(open ? session.user : null, response);
			if (userListCallback != null)
				userListCallback.OnCompleted(open ? new List<IGraphUser>() : null, response);
			if (Callback != null)
				Callback.OnCompleted(response);
		}
	}

	public class Response
	{
		public IGraphObject GraphObject { get; internal set; }
	}

	// The one local user: id "1", named after the machine's user.
	class LocalUser : IGraphUser
	{
		public string Id { get; } = "1";

		public string Name { get; } = Environment.UserName;
	}

	class GraphObject : IGraphObject
	{
		public JSONObject InnerJSONObject { get; }

		public GraphObject(string json)
		{
			InnerJSONObject = new JSONObject(JsonDocument.Parse(json).RootElement);
		}
	}

	// The SDK's part in the activity's lifecycle: nothing to do here.
	public class UiLifecycleHelper
	{
		public UiLifecycleHelper(Activity activity, Session.IStatusCallback callback)
		{
		}

		public void OnCreate(Bundle savedInstanceState)
		{
		}

		public void OnResume()
		{
		}

		public void OnPause()
		{
		}

		public void OnDestroy()
		{
		}

		public void OnSaveInstanceState(Bundle outState)
		{
		}

		public void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
		}

		public void TrackPendingDialogCall(FacebookDialog.PendingCall pendingCall)
		{
		}
	}
}

namespace Xamarin.FacebookBinding.Widget
{
	public class LoginButton : Android.Views.View
	{
		public Session.IStatusCallback SessionStatusCallback { get; set; }

		public LoginButton(Context context) : base(context)
		{
		}

		/// <summary>
		/// Ignored, like the read permissions below; the SDK's button uses both for the login it
		/// starts.
		/// </summary>
		public void SetApplicationId(string applicationId)
		{
		}

		public void SetReadPermissions(IList<string> permissions)
		{
		}

		// The login: a session opens for the local user and the status callback hears of it.
		public override bool PerformClick()
		{
			Session.ActiveSession = new Session();
			SessionStatusCallback.Call(Session.ActiveSession, Session.ActiveSession.State, null);
			return true;
		}
	}

	// Dialogs show nothing here.
	public class FacebookDialog
	{
		public class PendingCall
		{
		}

		public class ShareDialogBuilder
		{
			public ShareDialogBuilder(Activity activity)
			{
			}

			public ShareDialogBuilder SetDescription(string description)
			{
				return this;
			}

			public ShareDialogBuilder SetLink(string link)
			{
				return this;
			}

			public ShareDialogBuilder SetPicture(string picture)
			{
				return this;
			}

			public FacebookDialog Build()
			{
				return new FacebookDialog();
			}
		}

		public PendingCall Present()
		{
			return new PendingCall();
		}
	}

	public class WebDialog
	{
		public event EventHandler Complete;

		public class RequestsDialogBuilder
		{
			public RequestsDialogBuilder(Context context, Session session, Bundle parameters)
			{
			}

			public WebDialog Build()
			{
				return new WebDialog();
			}
		}

		/// <summary>
		/// Shows nothing and never raises Complete, so handlers on it never run here, unlike the
		/// SDK's dialog, which reports when it closes.
		/// </summary>
		public void Show()
		{
		}
	}
}

namespace Xamarin.FacebookBinding.Model
{
	public interface IGraphUser
	{
		string Id { get; }
		string Name { get; }
	}

	public interface IGraphObject
	{
		JSONObject InnerJSONObject { get; }
	}
}
