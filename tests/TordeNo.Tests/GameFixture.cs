using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TordeNo.Tests
{
	/// <summary>
	/// The program started as Android starts it (its entry point, on a thread of its own, with a fresh private
	/// folder), driven from the tests through the game thread: taps go into MonoGame's touch panel as the device does.
	/// </summary>
	public class GameFixture : IDisposable
	{
		public static readonly string home = Path.Combine(Path.GetTempPath(), "tordeno-tests-" + Guid.NewGuid().ToString("N"));
		public Thread gameThread;
		GameClock clock;
		Process server;
		StringBuilder serverOutput = new StringBuilder();

		public GameFixture()
		{
			// The server stand-in on a free port of 127.0.0.1, its output kept; the game is pointed at it.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			server = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + " " + port) { RedirectStandardOutput = true });
			server.OutputDataReceived += (sender, line) => { lock (serverOutput) serverOutput.AppendLine(line.Data); };
			server.BeginOutputReadLine();
			for (int n = 0; !serverLog().Contains("listening") && n < 1500; n++)
				Thread.Sleep(20);
			Environment.SetEnvironmentVariable("TORDENO_SERVER", "http://127.0.0.1:" + port + "/");
			Environment.SetEnvironmentVariable("HOME", home);
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.Combine(home, "Documents"));
			gameThread = new Thread(() => typeof(XNAMain).Assembly.EntryPoint.Invoke(null, null));
			gameThread.IsBackground = true;
			gameThread.Start();
			for (int n = 0; g.activity == null && n < 3000; n++)
				Thread.Sleep(20);
			waitFor(() => g.status == FSMStatus.FSM_MENU && g.menuManager.getCurrentMenu() != null, 120);
			onGame(() => XNAMain.instance.Components.Add(clock = new GameClock(XNAMain.instance)));
		}

		/// <summary>All that the server stand-in printed so far, a line for each request.</summary>
		public string serverLog()
		{
			lock (serverOutput)
				return serverOutput.ToString();
		}

		public static string saveFile(string name)
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name);
		}

		/// <summary>Runs f on the game thread, between two frames, and gives back its result.</summary>
		public T onGame<T>(Func<T> f)
		{
			T result = default(T);
			Exception error = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				g.activity.RunOnUiThread(() =>
				{
					try { result = f(); }
					catch (Exception e) { error = e; }
					done.Set();
				});
				Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the game loop stopped");
			}
			if (error != null)
				throw new Exception("on the game thread", error);
			return result;
		}

		public void onGame(Action a)
		{
			onGame(() => { a(); return 0; });
		}

		public void frames(int n)
		{
			int end = onGame(() => g.nFrames) + n;
			waitFor(() => g.nFrames >= end);
		}

		/// <summary>Waits for the condition; it times out once the given seconds have gone by both on the clock and in the
		/// game's own time, which runs slower than the clock on a machine too slow for its frames.</summary>
		public void waitFor(Func<bool> condition, int seconds = 30)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			double gameEnd = clock == null ? 0 : onGame(() => clock.seconds) + seconds;
			while (!onGame(condition))
			{
				Assert.True(DateTime.Now < end || (clock != null && onGame(() => clock.seconds) < gameEnd), "timed out");
				Thread.Sleep(20);
			}
		}

		static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });

		/// <summary>A finger on the screen at (x, y) of the 480x800 GUI, moved to (toX, toY) if given; up after the given frames.</summary>
		public void touch(float x, float y, int framesDown = 2, float toX = float.NaN, float toY = float.NaN)
		{
			float sx = onGame(() => (float)g.screenWidth / g.guiWidth), sy = onGame(() => (float)g.screenHeight / g.guiHeight);
			x *= sx; y *= sy; toX *= sx; toY *= sy;
			onGame(() => addEvent.Invoke(null, new object[] { 1, TouchLocationState.Pressed, new Vector2(x, y) }));
			frames(framesDown);
			if (!float.IsNaN(toX))
			{
				for (int n = 1; n <= 4; n++)
				{
					Vector2 at = new Vector2(x + (toX - x) * n / 4, y + (toY - y) * n / 4);
					onGame(() => addEvent.Invoke(null, new object[] { 1, TouchLocationState.Moved, at }));
					frames(1);
				}
				x = toX; y = toY;
			}
			onGame(() => addEvent.Invoke(null, new object[] { 1, TouchLocationState.Released, new Vector2(x, y) }));
			frames(3);
		}

		/// <summary>A quick tap: down and up in one frame (held over slow frames past MonoGame's 1024 ms, a tap is a Hold).</summary>
		public void tap(float x, float y)
		{
			onGame(() =>
			{
				Vector2 at = new Vector2(x * g.screenWidth / g.guiWidth, y * g.screenHeight / g.guiHeight);
				addEvent.Invoke(null, new object[] { 1, TouchLocationState.Pressed, at });
				addEvent.Invoke(null, new object[] { 1, TouchLocationState.Released, at });
			});
			frames(3);
		}

		public void Dispose()
		{
			if (!g.exitMode)
				onGame(() => g.mainFSM.Exit());
			gameThread.Join(TimeSpan.FromSeconds(30));
			server.Kill();
		}
	}

	/// <summary>The game's time as its timers count it: each frame's step clamped to 50 ms, as XNAMain clamps it.</summary>
	class GameClock : GameComponent
	{
		public double seconds;
		public GameClock(Game game) : base(game) {}
		public override void Update(GameTime t) { seconds += Math.Min(t.ElapsedGameTime.TotalSeconds, 0.05); }
	}

	[CollectionDefinition("game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}

namespace TordeNo.Tests
{
	/// <summary>The jobs run one after another in one running game, in the order of their names (J01 ... Z25, the exit).</summary>
	public class ByName : Xunit.Sdk.ITestCaseOrderer
	{
		public System.Collections.Generic.IEnumerable<TTestCase> OrderTestCases<TTestCase>(System.Collections.Generic.IEnumerable<TTestCase> testCases) where TTestCase : Xunit.Abstractions.ITestCase
		{
			return System.Linq.Enumerable.OrderBy(testCases, t => t.TestMethod.Method.Name, StringComparer.Ordinal);
		}
	}

	[Collection("game"), TestCaseOrderer("TordeNo.Tests.ByName", "TordeNo.Tests")]
	public partial class GameJobs
	{
		readonly GameFixture game;

		public GameJobs(GameFixture fixture)
		{
			game = fixture;
		}
	}
}
