// Stand-in for Android.Views: the view classes the game, its ad banner and its login button build on.
namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		public View()
		{
		}

		public View(Android.Content.Context context)
		{
		}

		public void SetBackgroundColor(Android.Graphics.Color color)
		{
		}

		public void SetLayerType(LayerType type, Android.Graphics.Paint paint)
		{
		}

		public void SetX(float x)
		{
		}

		public void SetY(float y)
		{
		}

		public virtual bool PerformClick()
		{
			return false;
		}
	}

	public class ViewGroup : View
	{
		public ViewGroup(Android.Content.Context context) : base(context)
		{
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
			}
		}
	}

	public enum LayerType
	{
		Software = 1
	}
}
