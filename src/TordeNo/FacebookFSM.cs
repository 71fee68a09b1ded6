using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;
using System.Threading.Tasks;
using System.Net.Http;
using System.IO;
using Snippets.Facebook;

namespace TordeNo
{
	// Facebook FSM
	public class FacebookFSM
	{
		/// <summary>
		/// Queues Facebook work and runs tasks one at a time, only while authenticated.
		/// </summary>
		public FacebookHelper facebookWrapper;

		private FacebookUserData currentUser;
		private List<FacebookUserData> friendList;
		private List<FacebookTask> taskList;
		private FacebookTask currentTask;

		public FacebookFSM(string appID)
		{
			// Wrapper
			facebookWrapper = new FacebookHelper(appID);
			facebookWrapper.facebookLoginEvent += onAuthenticationEndCallback;

			// Task queue
			taskList = new List<FacebookTask>();
		}

		public List<FacebookUserData> getFriendList()
		{
			return friendList;
		}

		// Hack. Extremely terrible and weird. However quite effective.
		public void invalidateUserPhotos()
		{
			if (friendList != null)
			{
				foreach (var friend in friendList)
					friend.invalidatePhoto();
			}

			if (currentUser != null)
				currentUser.invalidatePhoto();
		}

		public void inviteFriendsUI()
		{
		}

		public FacebookUserData getCurrentUser()
		{
			return this.currentUser;
		}

		public void addTask(FacebookTask task)
		{
			taskList.Add(task);
		}

		public bool requiresAuthentication()
		{
			return facebookWrapper.status == FacebookAuthenticationStatus.RequiresFullAuthentication;
		}

		public bool isAuthenticated()
		{
			return facebookWrapper.status == FacebookAuthenticationStatus.Authenticated;
		}

		public void authenticate()
		{
			facebookWrapper.authenticate();
		}

		public void logout()
		{
			facebookWrapper.logout();
		}

		public void postScore(int score)
		{
			if (isAuthenticated())
				facebookWrapper.postScore(score);
		}

		public void postMessage(string msg, string link)
		{
			if (isAuthenticated())
				facebookWrapper.postMessage(msg, link);
		}

		/// <summary>
		/// On login the friend list is queued before the scores, because the score task reads
		/// friendList.
		/// </summary>
		private void onAuthenticationEndCallback(FacebookAuthenticationStatus status, FacebookUserData user)
		{
			if (status == FacebookAuthenticationStatus.Authenticated)
			{
				currentUser = user;
				g.cfg.facebookId = currentUser.id;
				addTask(FacebookTask.UpdateFriendList);
				addTask(FacebookTask.UpdateFriendScores);
				g.googleTracker.trackEvent("facebook", "login", "");
			}
		}

		#region LOOP

		// Update loop
		public void update()
		{
			_update();
		}

		// Facebook FSM update method
		private void _update()
		{
			switch (facebookWrapper.status)
			{
				case FacebookAuthenticationStatus.Inactive:
					facebookWrapper.checkAuthentication();
					break;
				case FacebookAuthenticationStatus.Authenticated:
					updateFSM();
					break;
				case FacebookAuthenticationStatus.Undecided:
					break;
				case FacebookAuthenticationStatus.RequiresFullAuthentication:
					break;
			}
		}

		private void updateFSM()
		{
			switch (currentTask)
			{
				// A new task starts only when currentTask is None; completeFacebookTask is the
				// only reset, so a callback that never fires stops the queue.
				case FacebookTask.None:
				{

					// Tasks available?
					if (taskList.Count > 0)
					{
						// FIFO: the oldest queued task runs first.
						currentTask = taskList[0];
						taskList.RemoveAt(0);
						executeFacebookTask(currentTask);
					}

				} break;
			}
		}

		// Exits the current state and pushes to the first one.
		private void completeFacebookTask()
		{
			currentTask = FacebookTask.None;
		}

		#endregion

		#region TASKS

		/// <summary>
		/// async void, so exceptions are not seen by updateFSM; the task is marked complete only
		/// from the callbacks.
		/// </summary>
		private async void executeFacebookTask(FacebookTask task)
		{
			switch (task)
			{
				case FacebookTask.UpdateFriendList:
					await facebookWrapper.getFriendList(delegate(List<FacebookUserData> friendList)
					{
						this.friendList = friendList;
						completeFacebookTask();
					});
					break;
				case FacebookTask.UpdateFriendScores:
					// friendList may still be null here if the friend-list callback stored null.
					await facebookWrapper.getFriendScores(friendList, delegate()
					{
						friendList.Sort(delegate(FacebookUserData r1, FacebookUserData r2)
						{
							// r2 is compared to r1, which sorts scores from highest to lowest.
							return r2.score.CompareTo(r1.score);
						});
						// One task more complete
						completeFacebookTask();
					});
					break;
			}
		}

		#endregion

		// Grabación de estos helpers en el juego, concretamente en la clase FacebookHelper, sucede que obtener la textura es trabajo del hilo principal.
		// No obstante necesito (y estos trozos de código) un Stream con los datos recibidos.
		//
		// Por ello, separo la comprensión de la imagen de la texutra en dos métodos.
		public Texture2D getTexture(FacebookUserData user)
		{
			if (user == null)
				return null;

			if (user.tex != null)
				return user.tex;
			loadTexture(user);
			return null;
		}

		public void reloadTextures()
		{
			if (friendList == null)
				return;
			foreach (var friend in friendList)
			{
				// Clearing streamRequested and loadingImageFromStream allows a new download and
				// its upload.
				friend.streamRequested = false;
				friend.loadingImageFromStream = false;
				friend.imageStream = null;
				friend.tex = null;
			}
		}

		// Paso 1. Cargador de texturas en segundo plano
		async private void loadTexture(FacebookUserData user)
		{
			// ¿Tiene useradata textura? no hacer nada
			if (user.tex != null)
				return;

			// ¿Hay un stream de imágen listo?
			if (user.imageStream != null && user.loadingImageFromStream == false)
			{
				// The flag blocks a second upload of the same stream.
				user.loadingImageFromStream = true;
				loadTextureFromStream(user);
				return;
			}

			// ¿Ya he pedido un stream? de momento me espero.
			if (user.streamRequested == true)
				return;

			// Pedir un stream (solo el primer intento)
			user.streamRequested = true;			

			string url = Snippets.GoogleTracker.serverAddress(facebookWrapper.getImageURL(user.id, "square", false));
			using HttpClient client = new HttpClient();
			// A failed download leaves no stream; streamRequested stays set, so it is not retried.
			try
			{
				byte[] imageData = await client.GetByteArrayAsync(url);
				user.imageStream = new MemoryStream(imageData);
			}
			catch { }
		}

		// Paso 2. Cargador da la imágen a la GPU
		private void loadTextureFromStream(FacebookUserData user)
		{
			// A stream that cannot be decoded leaves tex null; the stream is dropped either way
			// and streamRequested stays set, so the photo is not fetched again.
			try
			{
				user.tex = Texture2D.FromStream(g.GraphicsDevice, user.imageStream);
			}
			catch { }
			user.imageStream = null;
		}
	}
}
