// Stand-in for Android.Widget: the layouts the game's view, ad banner and login button are put in, and Toast.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	// Views put in the layout are not drawn here: the game draws itself through MonoGame.
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}

		public void AddView(View child, ViewGroup.LayoutParams layoutParams)
		{
		}

		public void RemoveView(View child)
		{
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public void AddRule(LayoutRules verb)
			{
			}
		}
	}

	public enum LayoutRules
	{
		AlignParentLeft = 9,
		AlignParentTop = 10
	}

	public class Toast
	{
		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast();
		}

		public void Show()
		{
		}
	}

	public enum ToastLength
	{
		Short,
		Long
	}
}
