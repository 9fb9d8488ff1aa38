using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Missile_Escape___x86;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MissileEscape.Tests
{
	/// <summary>
	/// Drives the one game of the test run as the player does: keys go through the controller
	/// stand-in, and each frame runs MissileEscape.Update with a clock that the test makes.
	/// </summary>
	static class Driver
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		public const double Frame60 = 1.0 / 60.0;

		public static readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "game-settings-tests-" + Environment.ProcessId);
		public static Missile_Escape___x86.MissileEscape Game;
		static double seconds;
		/// <summary>
		/// One GameTime kept and moved on each frame, as the game's Tick does: the game keeps it
		/// (GameMenus reads it again when the ocean is chosen).
		/// </summary>
		static readonly GameTime clock = new GameTime();

		internal static GameState State { get { return Get<GameState>("state"); } }
		internal static GameMenus Menus { get { return Get<GameMenus>("menus"); } }
		internal static CallBacks Callbacks { get { return Get<CallBacks>("callbacks"); } }
		internal static Objects Objects { get { return Get<Objects>("objects"); } }
		internal static UserData.Settings Settings { get { return Get<UserData>("userdata").settings; } }
		internal static Maximinus.LoadSave LoadSave { get { return Get<Maximinus.LoadSave>("loadsave"); } }
		internal static GameMenus.ScreenID Screen { get { return (GameMenus.ScreenID)Menus.ActiveScreenId; } }

		public static T Get<T>(string field)
		{
			return (T)typeof(Missile_Escape___x86.MissileEscape).GetField(field, Private).GetValue(Game);
		}

		public static object Field(object target, string field)
		{
			return target.GetType().GetField(field, Private).GetValue(target);
		}

		public static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, Private).SetValue(null, value);
		}

		/// <summary>
		/// The game as it stands after a first start: new objects from its own LoadContent, the
		/// trial on, no settings file, the clock past the splash.
		/// </summary>
		public static void Fresh(bool trial = true)
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigFolder);
			if (Game == null)
			{
				Game = new Missile_Escape___x86.MissileEscape();
				Game.RunOneFrame();
			}
			WaitForBackground();
			if (Directory.Exists(ConfigFolder))
			{
				Directory.Delete(ConfigFolder, true);
			}
			Guide.IsTrialMode = trial;
			Completion.Load(new bool[Completion.valueLength]);
			Missile_Escape___x86.Plane.UpdateTexturesUnlock();
			GameState.Sounds.Music = GameState.Sounds.SoundWarning = GameState.Sounds.SoundPlane = true;
			SetStatic(typeof(BackgroundLaunch), "loadFinished", false);
			SetStatic(typeof(Missile_Escape___x86.MissileEscape.BackgroundChoose), "alternate", false);
			typeof(Missile_Escape___x86.MissileEscape).GetMethod("LoadContent", Private).Invoke(Game, null);
			typeof(Missile_Escape___x86.MissileEscape).GetField("PostInitDone", Private).SetValue(Game, false);
			seconds = 7;
			Hold();
		}

		/// <summary>
		/// Fresh, then Enter finds the controller and the settings load into the main menu.
		/// </summary>
		public static void ToMainMenu(bool trial = true)
		{
			Fresh(trial);
			EnterToMainMenu();
		}

		/// <summary>
		/// Enter finds the controller and the settings load into the main menu.
		/// </summary>
		public static void EnterToMainMenu()
		{
			Run(3);
			Press(Microsoft.Xna.Framework.Input.Keys.Enter);
			Run(2);
			WaitForBackground();
			Run(2);
		}

		public static void WaitForBackground()
		{
			for (int i = 0; i < 500 && !(BackgroundLaunch.SaveFinished && (Game == null || BackgroundLaunch.LoadFinished || LoadSaveNotStarted)); i++)
			{
				RunMainThreadQueue();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// What the game's Tick does for the workers: runs what they hand to the main thread
		/// (texture reads).
		/// </summary>
		static void RunMainThreadQueue()
		{
			typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", Private).Invoke(null, null);
		}

		static bool LoadSaveNotStarted
		{
			get { return Get<Maximinus.LoadSave>("loadsave") == null || Get<Maximinus.LoadSave>("loadsave").state != Maximinus.LoadSave.State.ReadingInLaunchTrial; }
		}

		public static void Hold(params Keys[] keys)
		{
			typeof(Keyboard).GetMethod("SetKeys", Private).Invoke(null, new object[] { new List<Keys>(keys) });
		}

		public static GameTime Now
		{
			get { return new GameTime(TimeSpan.FromSeconds(seconds), TimeSpan.FromSeconds(Frame60)); }
		}

		/// <summary>
		/// One frame of the game's Update, the keys held as they are.
		/// </summary>
		public static void Step(double dt = Frame60)
		{
			RunMainThreadQueue();
			seconds += dt;
			clock.TotalGameTime = TimeSpan.FromSeconds(seconds);
			clock.ElapsedGameTime = TimeSpan.FromSeconds(dt);
			typeof(Missile_Escape___x86.MissileEscape).GetMethod("Update", Private).Invoke(Game, new object[] { clock });
		}

		public static void Run(int frames, double dt = Frame60)
		{
			for (int i = 0; i < frames; i++)
			{
				Step(dt);
			}
		}

		/// <summary>
		/// Runs until the condition holds, a frame at a time; fails past the limit.
		/// </summary>
		public static void RunUntil(Func<bool> condition, double limitSeconds, double dt = Frame60)
		{
			double end = seconds + limitSeconds;
			while (!condition())
			{
				Assert.True(seconds < end, "timed out");
				Step(dt);
			}
		}

		/// <summary>
		/// A key held for two frames and let go, then one more frame.
		/// </summary>
		public static void Press(params Keys[] keys)
		{
			foreach (Keys key in keys)
			{
				Hold(key);
				Run(2);
				Hold();
				Run(2);
			}
		}
	}
}
