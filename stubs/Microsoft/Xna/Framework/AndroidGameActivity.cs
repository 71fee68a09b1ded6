// Stand-in for MonoGame's Android layer (AndroidGameActivity and its game view): the phone's portrait screen,
// the touch screen (played by the left mouse button) and the Back key (played by Escape).
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.App;
using Android.Views;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Xna.Framework
{
	public class AndroidGameActivity : Activity
	{
		// Where Android puts the game's view on the screen, the game gets its device.
		public override void SetContentView(View view)
		{
			Game game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			game.Components.Add(new Device(game));
		}

		private class Device : GameComponent
		{
			private const int BackButton = 4;	// SDL's game-controller button BACK
			private static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });

			[DllImport("libSDL2-2.0.so.0")]
			private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
			[DllImport("libSDL2-2.0.so.0")]
			private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
			[DllImport("libSDL2-2.0.so.0")]
			private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
			[DllImport("libSDL2-2.0.so.0")]
			private static extern uint SDL_GetMouseState(out int x, out int y);

			private IntPtr backKey;
			private bool lastEscape;
			private bool lastDown;
			private Vector2 lastPosition;

			public Device(Game game) : base(game)
			{
				// The phone's screen is a 480x800 portrait window: SDL cannot make MonoGame's first (800x480) window
				// full-screen where there is no window manager (Xvfb), it would stay landscape.
				GraphicsDeviceManager graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager));
				graphics.PreferredBackBufferWidth = 480;
				graphics.PreferredBackBufferHeight = 800;
				graphics.IsFullScreen = false;
				// The phone's keys are a virtual game controller (SDL_JOYSTICK_TYPE_GAMECONTROLLER), as GamePad Back on Android.
				backKey = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
			}

			public override void Initialize()
			{
				// The touch screen is there.
				object state = typeof(GameWindow).GetField("TouchPanelState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.Window);
				FieldInfo capsField = state.GetType().GetField("Capabilities", BindingFlags.NonPublic | BindingFlags.Instance);
				object caps = capsField.GetValue(state);
				caps.GetType().GetField("initialized", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(caps, true);
				caps.GetType().GetField("isConnected", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(caps, true);
				caps.GetType().GetField("maximumTouchCount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(caps, 1);
				capsField.SetValue(state, caps);
			}

			public override void Update(GameTime gameTime)
			{
				Action action;
				while (Activity.uiActions.TryDequeue(out action))
					action();

				// A press of Escape is one press of Back: pressed for the next frame only.
				bool escape = Keyboard.GetState().IsKeyDown(Keys.Escape);
				SDL_JoystickSetVirtualButton(backKey, BackButton, (byte)(escape && !lastEscape ? 1 : 0));
				lastEscape = escape;

				// The left mouse button is one finger on the screen. SDL's own window mouse state, as MonoGame's
				// Mouse (SDL's global state) does not follow a drag under Xvfb.
				int x, y;
				bool down = (SDL_GetMouseState(out x, out y) & 1) != 0;
				Vector2 position = new Vector2(x, y);
				if (down && !lastDown)
					touch(TouchLocationState.Pressed, position);
				else if (down && position != lastPosition)
					touch(TouchLocationState.Moved, position);
				else if (!down && lastDown)
					touch(TouchLocationState.Released, position);
				lastDown = down;
				lastPosition = position;
			}

			private static void touch(TouchLocationState state, Vector2 position)
			{
				addEvent.Invoke(null, new object[] { 1, state, position });
			}
		}
	}
}
