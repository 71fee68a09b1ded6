/*
 * Hosts the game on Android. OnCreate publishes the package version, assets and this activity
 * through g, and registers a UI-thread runner. It then embeds the game's view in a FrameLayout
 * beside a hidden Facebook button and starts the game loop. The Facebook UiLifecycleHelper created
 * there receives each later lifecycle event and activity result, and the resume and pause hooks
 * also notify an external SDK.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System;
using System.Runtime.Serialization.Json;

using Xamarin.FacebookBinding;
using Xamarin.FacebookBinding.Widget;

using TordeNo;

namespace TordeNo
{
[Activity (Label="Super Duck!", MainLauncher = false, Icon = "@drawable/ic_launcher", Theme="@android:style/Theme.NoTitleBar", ScreenOrientation =Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges =Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, LaunchMode = Android.Content.PM.LaunchMode.SingleTask, AlwaysRetainTaskState = true)]
public class Activity1 : AndroidGameActivity
{
	/// <summary>
	/// Root view set as the activity's content; it holds the game view and the Facebook button and
	/// is returned by getLayout.
	/// </summary>
	private FrameLayout layout;

	private UiLifecycleHelper	facebookUiHelper;

	public FrameLayout getLayout() {
		return layout;
	}

	/// <summary>
	/// Presents the dialog and registers the resulting pending call with the helper, so the helper
	/// can match the dialog's result when it arrives through OnActivityResult.
	/// </summary>
	public void facebookUiHelperTrack(FacebookDialog dialog) {
		facebookUiHelper.TrackPendingDialogCall(dialog.Present());
	}

	private RelativeLayout.LayoutParams getLayoutParams(LayoutRules vertical, LayoutRules horizontal)
	{
		RelativeLayout.LayoutParams v = new RelativeLayout.LayoutParams( 
			ViewGroup.LayoutParams.WrapContent,
			ViewGroup.LayoutParams.WrapContent);
		
		v.AddRule (vertical);
		v.AddRule (horizontal);
		return v;
	}

	/// <summary>
	/// Handed to ThreadTools in OnCreate so that code outside the activity can queue work on the
	/// Android UI thread.
	/// </summary>
	private void myRunOnUIThread(System.Action act){
		this.RunOnUiThread (act);
	}
	
	protected override void OnCreate (Bundle bundle)
	{
		base.OnCreate (bundle);

		PackageInfo info = PackageManager.GetPackageInfo (PackageName, 0);
		if (info != null) {
			g.packageVersion = info.VersionName;
		}

		// Built before the game starts so the Facebook session callback is wired up, and
		// OnCreate(bundle) lets the helper restore state saved by OnSaveInstanceState.
		facebookUiHelper = new UiLifecycleHelper(this, g.facebook.facebookWrapper.getStatusCallback());
		facebookUiHelper.OnCreate(bundle);


		//Persistency:
		g.AndroidAssets = Assets;
		g.activity = this;
		Snippets.ThreadTools.setUIFunc (myRunOnUIThread);

		var game = new XNAMain ();

		RelativeLayout.LayoutParams viewLayoutParams = getLayoutParams (LayoutRules.AlignParentTop, LayoutRules.AlignParentLeft);
		layout = new FrameLayout (this);
		
		// The game exposes its rendering surface as a service of type View, and it is added to the
		// layout before SetContentView shows it.
		layout.AddView ((View)game.Services.GetService (typeof(View)), viewLayoutParams);
		g.facebook.facebookWrapper.createStealthFacebookButton(this, layout, g.facebookAppID);
		SetContentView (layout);

		game.Run ();
	}

	protected override void OnResume() 
	{
		base.OnResume ();
		// The helper is assigned only in OnCreate, so each override checks for null before
		// forwarding to it.
		if (facebookUiHelper != null)
			facebookUiHelper.OnResume ();

		global::Com.Purplebrain.Giftiz.Sdk.GiftizSDK.OnResumeMainActivity(this);
	}
	
	protected override void OnSaveInstanceState(Bundle outState) 
	{
		base.OnSaveInstanceState (outState);

		if (facebookUiHelper != null)
			facebookUiHelper.OnSaveInstanceState (outState);
	}


	protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
	{
		base.OnActivityResult (requestCode, resultCode, data);
		if (facebookUiHelper != null) {
			facebookUiHelper.OnActivityResult(requestCode, (int)resultCode, data);
		}
	}

	protected override void OnPause() 
	{
		base.OnPause ();
		if (facebookUiHelper != null)
			facebookUiHelper.OnPause ();
		
		global::Com.Purplebrain.Giftiz.Sdk.GiftizSDK.OnPauseMainActivity(this);
	}

	protected override void OnDestroy() 
	{
		base.OnDestroy ();
		if (facebookUiHelper != null)
			facebookUiHelper.OnDestroy ();
	}
}
}
