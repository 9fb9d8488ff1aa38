/*
 * Builds the game's menu screens on a Manager base that tracks the active screen, and runs them:
 * main menu, settings, hangar, pause, exit confirmation, three credits pages, congratulations,
 * completion, plane-unlocked and ocean choice. The constructor wires each screen's Activated,
 * Cancelled and ChangedValue events to handlers. These either change focus, push setting changes
 * through the CallBacks object, or raise deferred flags. Update runs the base update first and
 * then acts on those flags, so unpausing, returning to the previous state and opening the ocean
 * screen happen after that frame's menu processing. Each focus change rebuilds a list of screen
 * points around the active screen, which feed the 3D particle background while in the menu. Trial
 * mode adds locked choices, extra particle areas and the notices drawn in render.
 */
namespace Missile_Escape___x86
{
	using Maximinus;
	using Maximinus.Menus;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Media;
	using static MissileEscape;
	using System;
	using System.Collections.Generic;

	internal class GameMenus : Manager
	{
		/// <summary>
		/// Vertical position of the trial notices on a 720-pixel-high screen; other heights shift
		/// it by half the difference, e.g. at 1080 it becomes 590 + (1080 - 720) / 2 = 770.
		/// </summary>
		private const int TrialInfoHeightFor720p = 590;

		private CallBacks callbacks;
		private bool deferredUnPause;
		private bool deferredGoToPreviousState;
		private bool deferredStartTimerMainMenu;
		private bool wasInMenuBeforeExitConfirm;
		private int previousFocus;
		private Texture2D gameNameSmall;
		private Texture2D texYToBuy;
		private Texture2D texOnlyWithFullVersion;
		private Texture2D texTrialOthersLocked;
		private Video geoVideo;
		private VideoPlayer vPlayer;
		private ParticleSystem3D background;
		private List<Vector2> backgroundVertex;
		/// <summary>
		/// Frame on which an extra particle burst is due, set by ChangeFocus to the current frame +
		/// 1; 0 means no burst is pending.
		/// </summary>
		private int focusJustChanged;
		/// <summary>
		/// GameTime captured by Update when the ocean screen opens, and handed to NewGame once an
		/// ocean is confirmed.
		/// </summary>
		private GameTime gameTimeForNewGame;
		private BackgroundChoose.ID chosenBG;
		private Timer timeInMainMenu;
		/// <summary>
		/// Set once trial particle areas are added, so Update can rebuild the background without
		/// them if the trial ends while the menu is shown.
		/// </summary>
		private bool trialBackgroundIsPresent;
		private MenuScreen mainMenu;
		private MenuScreen settings;
		private MenuScreen pause;
		private MenuScreen planeGarage;
		private Screen exitConfirm;
		private Screen credits1;
		private Screen credits2;
		private Screen credits3;
		private Screen congrats;
		private Screen completion;
		private Screen planeUnlocked;
		private MenuScreen chooseBG;
		private List<MenuEntryValue<string>> difficultyValues;
		private List<MenuEntryValue<string>> inputValues;
		private List<MenuEntryValue<TextureWithName>> planeTextures;
		private List<MenuEntryValue<TextureWithName>> backgroundChooseValues;
		/// <summary>
		/// -1 means no game mode is waiting to start; the main menu launch entries set it, and
		/// starting the game or leaving the ocean screen resets it.
		/// </summary>
		private GameMode.ID deferredStartLevel = (GameMode.ID)(-1);
		/// <summary>
		/// Particle area behind "press Y to buy"; stays Empty until first computed on the main menu
		/// in trial, and only when the player can purchase.
		/// </summary>
		private Rectangle trialInfo = Rectangle.Empty;
		/// <summary>
		/// Particle area behind the trial lock notice, computed once on the main menu in trial.
		/// </summary>
		private Rectangle trialInfo2 = Rectangle.Empty;
		/// <summary>
		/// -1 until NotifyPlayerIndex is called; passed to the Trial purchase checks.
		/// </summary>
		private PlayerIndex playerIndex = (PlayerIndex)(-1);
		private static string planeGarageTitle = "Plane Hangar";

		public Timer TimeInMainMenu
		{
			get { return timeInMainMenu; }
		}

		public void NotifyPlayerIndex(PlayerIndex playerIndex)
		{
			this.playerIndex = playerIndex;
		}

		public bool IsActive_MainMenu
		{
			get { return mainMenu.state != Screen.State.Hidden; }
		}

		public bool IsActive_PlaneHangar
		{
			get { return planeGarage.state != Screen.State.Hidden; }
		}

		public bool IsActive_ChooseBG
		{
			get { return chooseBG.state != Screen.State.Hidden; }
		}

		/// <summary>
		/// Maps 0, 1 and 2 to difficulty names; any other value gives "Unknown". CongratsString
		/// uses it to build its messages.
		/// </summary>
		private static string DifficultyString(int difficulty)
		{
			switch (difficulty)
			{
				case 2:
					return "Hard";
				case 1:
					return "Medium";
				case 0:
					return "Easy";
			}
			return "Unknown";
		}

		/// <summary>
		/// Same mapping as DifficultyString, with trailing spaces padding each name so that text
		/// following it lines up; "Unknown" is not padded.
		/// </summary>
		public static string DifficultyStringFixedWidth(int difficulty)
		{
			switch (difficulty)
			{
				case 2:
					return "Hard      ";
				case 1:
					return "Medium   ";
				case 0:
					return "Easy       ";
			}
			return "Unknown";
		}

		/// <summary>
		/// Refreshes the completion text and the hangar locks. Plane.UpdateTexturesUnlock runs
		/// before the loop reads Completion.IsPlaneUnlocked, and a plane becomes selectable only
		/// once it is unlocked.
		/// </summary>
		public void UpdateCompletion()
		{
			Plane.UpdateTexturesUnlock();
			completion.SetEntry(new MenuEntryValue<string>(0, Completion.ScreenMessage1, draw2D.Font, 0));
			// planeTextures must hold at least Plane.Textures.Length entries, since it is indexed
			// by the same counter.
			for (int i = 0; i < Plane.Textures.Length; i++)
			{
				planeTextures[i].Selectable = Completion.IsPlaneUnlocked(i);
			}
			planeGarage.UpdateCustomColorForEntry(0, Completion.PlaneUnlockInfoColor);
		}

		public MenuScreen PauseMenu
		{
			get { return pause; }
		}

		/// <summary>
		/// Creates every screen, hooks its events and registers it with AddScreen. UpdateCompletion
		/// runs near the end because it needs completion and planeTextures to exist already.
		/// </summary>
		public GameMenus(Drawing2D draw2D, CallBacks callbacks, List<Texture2D> texPlane, ParticleSystem3D background, Texture2D texExitConfirm, Texture2D creditsTex1, Texture2D creditsTex2, Texture2D creditsTex3, List<Texture2D> texChooseBG, Texture2D gameNameSmall, Texture2D texYToBuy, Texture2D texOnlyWithFullVersion, Texture2D texTrialOthersLocked, Video geoVideo)
			: base(draw2D)
		{
			this.gameNameSmall = gameNameSmall;
			this.texYToBuy = texYToBuy;
			this.texOnlyWithFullVersion = texOnlyWithFullVersion;
			this.texTrialOthersLocked = texTrialOthersLocked;
			timeInMainMenu = new Timer();

			difficultyValues = new List<MenuEntryValue<string>>();
			difficultyValues.Add(new MenuEntryValue<string>(0, "Easy", draw2D.Font, 0));
			difficultyValues.Add(new MenuEntryValue<string>(1, "Medium", draw2D.Font, 0));
			difficultyValues.Add(new MenuEntryValue<string>(2, "Hard", draw2D.Font, 0));

			inputValues = new List<MenuEntryValue<string>>();
			inputValues.Add(new MenuEntryValue<string>(0, "Radial", draw2D.Font, 0));
			inputValues.Add(new MenuEntryValue<string>(1, "Left/Right", draw2D.Font, 0));

			focusJustChanged = 0;
			this.callbacks = callbacks;
			this.background = background;
			backgroundVertex = new List<Vector2>();

			// Five blank lines leave room above the main menu entries for the small game-name
			// image that render draws there.
			string mainTitle = " " + Utils.newLine + " " + Utils.newLine + " " + Utils.newLine + " " + Utils.newLine + " " + Utils.newLine;
			mainMenu = new MenuScreen((int)ScreenID.Main, mainTitle, draw2D, AlignX.Left, false);
			mainMenu.Activated += ActivateMainMenu;
			mainMenu.Cancelled += Back;
			mainMenu.AddEntry(GameMode.Campaign.Name, (int)MainActionId.LaunchCampaign);
			mainMenu.AddEntry(GameMode.Survival.Name, (int)MainActionId.LaunchSurvival);
			mainMenu.AddEntry("Plane Hangar", (int)MainActionId.LaunchGarage);
			mainMenu.AddEntry("Completion", (int)MainActionId.Completion);
			mainMenu.AddEntry("Settings", (int)MainActionId.Settings);
			mainMenu.AddEntry("Credits", (int)MainActionId.Credits);
			mainMenu.AddEntry("Exit", (int)MainActionId.Exit);
			AddScreen(mainMenu);

			settings = new MenuScreen((int)ScreenID.Settings, "Settings", draw2D, AlignX.Center, false);
			// UpdateValues later overwrites these entries by position (0 difficulty, 1 steering, 2
			// music, 3 warning sound, 4 plane sound), so the order of these Add calls must stay in
			// step with it.
			settings.AddMultipleChoiceEntry("Difficulty", (int)SettingsActionId.ChangeDifficulty, difficultyValues, GameState.DefaultDifficulty);
			settings.AddMultipleChoiceEntry("Steering", (int)SettingsActionId.ChangeInput, inputValues, (int)GameState.DefaultSteeringScheme);
			// Trailing spaces pad the labels so their toggle values sit at similar positions.
			settings.AddBooleanEntry("Music                    ", (int)SettingsActionId.ChangeMusic, true);
			settings.AddBooleanEntry("Warning Sound      ", (int)SettingsActionId.ChangeWarningSound, true);
			settings.AddBooleanEntry("Plane Sound         ", (int)SettingsActionId.ChangePlaneSound, true);
			settings.ChangedValue += ChangedValueSettings;
			// Confirming and cancelling both leave through Back, which saves the settings before
			// returning to the main menu.
			settings.Activated += Back;
			settings.Cancelled += Back;
			AddScreen(settings);

			planeGarage = new MenuScreen((int)ScreenID.PlaneGarage, planeGarageTitle, draw2D, AlignX.Center, false);
			planeGarage.Activated += Back;
			planeGarage.Cancelled += Back;
			planeGarage.ChangedValue += ChangedValueGarage;
			planeTextures = new List<MenuEntryValue<TextureWithName>>();
			// Each value's id is the plane's index, so the value2 that ChangedValueGarage receives
			// is the index handed to ChangePlane.
			for (int i = 0; i < texPlane.Count; i++)
			{
				planeTextures.Add(new MenuEntryValue<TextureWithName>(i, new TextureWithName(texPlane[i], Plane.Textures[i].name), draw2D.Font, 0));
			}
			// The hangar holds a single entry, entry 0, which UpdateValues and
			// UpdateCustomColorForEntry address.
			planeGarage.AddMultipleChoiceImageEntry("", (int)SettingsActionId.ChangePlane, planeTextures, 0);
			planeGarage.UpdateCustomColorForEntry(0, Completion.PlaneUnlockInfoColor);
			AddScreen(planeGarage);

			pause = new MenuScreen((int)ScreenID.Pause, "Pause", draw2D, AlignX.Left, false, 0);
			pause.Activated += ActivatePauseMenu;
			pause.Cancelled += Back;
			pause.AddEntry("Resume", (int)PauseActionId.Resume);
			pause.AddEntry("Main Menu", (int)PauseActionId.MainMenu);
			AddScreen(pause);

			// A plain Screen showing one image: confirming sets a quit flag, and cancelling goes
			// back through Back.
			exitConfirm = new Screen((int)ScreenID.ExitConfirm, "", draw2D, AlignX.Center, false);
			exitConfirm.SetEntry(new MenuEntryValue<Texture2D>(0, texExitConfirm, draw2D.Font, 0));
			exitConfirm.Activated += ActivatedExitConfirm;
			exitConfirm.Cancelled += Back;
			AddScreen(exitConfirm);

			// The credits pages chain through Back: page 1 leads to page 2, page 2 to page 3, and
			// page 3 returns to the main menu.
			credits1 = new Screen((int)ScreenID.Credits1, "Design and Execution by", draw2D, AlignX.Center, false);
			credits1.SetEntry(new MenuEntryValue<Texture2D>(0, creditsTex1, draw2D.Font, 0));
			credits1.Activated += Back;
			credits1.Cancelled += Back;
			AddScreen(credits1);

			credits2 = new Screen((int)ScreenID.Credits2, "previous game by Maximinus", draw2D, AlignX.Center, false);
			credits2.SetEntry(new MenuEntryValue<Texture2D>(0, creditsTex2, draw2D.Font, 0));
			credits2.Activated += Back;
			credits2.Cancelled += Back;
			AddScreen(credits2);

			credits3 = new Screen((int)ScreenID.Credits3, "Credits", draw2D, AlignX.Center, false);
			credits3.SetEntry(new MenuEntryValue<Texture2D>(0, creditsTex3, draw2D.Font, 0));
			credits3.Activated += Back;
			credits3.Cancelled += Back;
			AddScreen(credits3);

			congrats = new Screen((int)ScreenID.Congrats, "Congratulations !", draw2D, AlignX.Center, false);
			congrats.SetEntry(new MenuEntryValue<string>(0, CongratsString.Max, draw2D.Font, 0));
			congrats.Activated += Back;
			congrats.Cancelled += Back;
			AddScreen(congrats);

			completion = new Screen((int)ScreenID.Completion, "Completion", draw2D, AlignX.Center, false);
			completion.Activated += Back;
			completion.Cancelled += Back;
			AddScreen(completion);

			planeUnlocked = new Screen((int)ScreenID.PlaneUnlocked, "New plane UNLOCKED !", draw2D, AlignX.Center, false);
			planeUnlocked.Activated += Back;
			planeUnlocked.Cancelled += Back;
			AddScreen(planeUnlocked);

			chooseBG = new MenuScreen((int)ScreenID.ChooseBG, "Choose an Ocean", draw2D, AlignX.Center, false);
			chooseBG.Activated += ActivatedChooseBG;
			chooseBG.Cancelled += Back;
			chooseBG.ChangedValue += ChangedValueChooseBG;
			backgroundChooseValues = new List<MenuEntryValue<TextureWithName>>();
			// Value ids 0 to 2 match the list positions, and ChangedValueChooseBG casts the
			// selected id straight to BackgroundChoose.ID.
			backgroundChooseValues.Add(new MenuEntryValue<TextureWithName>(0, new TextureWithName(texChooseBG[0], "Alternate"), draw2D.Font, 0));
			backgroundChooseValues.Add(new MenuEntryValue<TextureWithName>(1, new TextureWithName(texChooseBG[1], "Atlantic"), draw2D.Font, 1));
			backgroundChooseValues.Add(new MenuEntryValue<TextureWithName>(2, new TextureWithName(texChooseBG[2], "Pacific"), draw2D.Font, 2));
			// The initial choice of -1 marks "not chosen yet", so UpdateValues picks a default
			// ocean on its first call.
			chooseBG.AddMultipleChoiceImageEntry("", 0, backgroundChooseValues, -1);
			AddScreen(chooseBG);

			UpdateCompletion();
			vPlayer = new VideoPlayer();
			this.geoVideo = geoVideo;
		}

		/// <summary>
		/// Loads saved settings into the entries by position. The ocean choice is filled in only
		/// while it is still -1: Clouds in trial, Alternate otherwise. chosenBG is then synced to
		/// it and the ocean locks are refreshed.
		/// </summary>
		public void UpdateValues(int difficulty, int steering, int plane, bool enableMusic, bool enableSoundWarning, bool enableSoundPlane)
		{
			settings.entries[0].choiceValue = difficulty;
			settings.entries[1].choiceValue = steering;
			planeGarage.entries[0].choiceValue = plane;
			settings.entries[2].choiceValue = Utils.BoolToInt(enableMusic);
			settings.entries[3].choiceValue = Utils.BoolToInt(enableSoundWarning);
			settings.entries[4].choiceValue = Utils.BoolToInt(enableSoundPlane);
			if (chooseBG.entries[0].choiceValue == -1)
			{
				if (Trial.IsTrial)
				{
					chooseBG.entries[0].choiceValue = (int)BackgroundChoose.ID.Clouds;
				}
				else
				{
					chooseBG.entries[0].choiceValue = (int)BackgroundChoose.ID.Alternate;
				}
			}
			chosenBG = (BackgroundChoose.ID)chooseBG.entries[0].choiceValue;
			UpdateChooseBGLocks();
		}

		/// <summary>
		/// In trial only the second ocean (Atlantic) can be chosen; in the full game all three can.
		/// </summary>
		private void UpdateChooseBGLocks()
		{
			backgroundChooseValues[0].Selectable = !Trial.IsTrial;
			backgroundChooseValues[1].Selectable = true;
			backgroundChooseValues[2].Selectable = !Trial.IsTrial;
		}

		/// <summary>
		/// Shared cancel handler, also used as the confirm handler on screens that carry no real
		/// choice; it branches on the active screen, not on the sender.
		/// </summary>
		private void Back(object sender, EventArgs e)
		{
			switch ((ScreenID)ActiveScreen.Id)
			{
				case ScreenID.Credits1:
					PlaySound();
					ChangeFocus((int)ScreenID.Credits2);
					return;
				case ScreenID.Credits2:
					PlaySound();
					ChangeFocus((int)ScreenID.Credits3);
					return;
				case ScreenID.ChooseBG:
					// In trial, leaving the ocean screen does not go back; it starts the pending
					// game with the current, locked choice, exactly as confirming would.
					if (Trial.IsTrial)
					{
						ActivatedChooseBG(null, new Utils.EventArgsInteger(0));
						return;
					}
					// Clearing the pending mode stops Update from reopening the ocean screen as
					// soon as the main menu regains focus.
					deferredStartLevel = (GameMode.ID)(-1);
					PlaySound();
					ChangeFocus((int)ScreenID.Main);
					return;
				case ScreenID.Credits3:
				case ScreenID.Congrats:
				case ScreenID.Completion:
					deferredStartLevel = (GameMode.ID)(-1);
					PlaySound();
					ChangeFocus((int)ScreenID.Main);
					return;
				case ScreenID.Settings:
					PlaySound();
					// The settings are saved whenever the settings or hangar screen is left.
					BackgroundLaunch.Save(callbacks);
					ChangeFocus((int)ScreenID.Main);
					return;
				case ScreenID.PlaneGarage:
					PlaySound();
					BackgroundLaunch.Save(callbacks);
					ChangeFocus((int)ScreenID.Main);
					return;
				case ScreenID.Pause:
					// Only a flag is set here; Update calls UnPause after base.Update, because it
					// needs a GameTime.
					deferredUnPause = true;
					return;
				case ScreenID.ExitConfirm:
					PlaySound();
					// An exit request made from a menu returns to the screen saved by ExitConfirm;
					// one made during play returns to the previous game state on the next Update.
					if (wasInMenuBeforeExitConfirm)
					{
						ChangeFocus(previousFocus);
						return;
					}
					deferredGoToPreviousState = true;
					return;
				case ScreenID.PlaneUnlocked:
					deferredGoToPreviousState = true;
					return;
			}
		}

		private void ActivatedExitConfirm(object sender, EventArgs e)
		{
			// Trial play raises a separate quit flag from the full game.
			if (Trial.IsTrial)
			{
				callbacks.State.ReallyQuitWithTrial = true;
				return;
			}
			callbacks.State.ReallyQuit = true;
		}

		/// <summary>
		/// Starts a game with the pending mode, the GameTime captured when this screen opened, and
		/// the chosen ocean, then clears the pending mode. The screen only opens while a mode is
		/// pending.
		/// </summary>
		private void ActivatedChooseBG(object sender, Utils.EventArgsInteger e)
		{
			PlaySound();
			callbacks.State.NewGame(gameTimeForNewGame, GameMode.Get(deferredStartLevel), chosenBG);
			deferredStartLevel = (GameMode.ID)(-1);
		}

		private void ChangedValueChooseBG(object sender, Utils.EventArgs2Integers e)
		{
			PlaySound();
			// value2 is the selected value's id, which doubles as the ocean id.
			chosenBG = (BackgroundChoose.ID)e.value2;
		}

		private void ChangedValueSettings(object sender, Utils.EventArgs2Integers e)
		{
			PlaySound();
			// value1 is the entry's action id and value2 its new value; the boolean toggles arrive
			// as 0 or 1 and are converted with IntToBool.
			switch ((SettingsActionId)e.value1)
			{
				case SettingsActionId.ChangeDifficulty:
					callbacks.ChangeDifficulty(e.value2, true);
					return;
				case SettingsActionId.ChangeInput:
					callbacks.ChangeInput(e.value2, true);
					return;
				case SettingsActionId.ChangeMusic:
				case SettingsActionId.ChangeWarningSound:
				case SettingsActionId.ChangePlaneSound:
					callbacks.ChangeMusicOrSound((SettingsActionId)e.value1, Utils.IntToBool(e.value2), true);
					return;
			}
		}

		private void ChangedValueGarage(object sender, Utils.EventArgs2Integers e)
		{
			PlaySound();
			callbacks.ChangePlane(e.value2, true);
		}

		private void ActivatePauseMenu(object sender, Utils.EventArgsInteger e)
		{
			PlaySound();
			switch ((PauseActionId)e.value)
			{
				case PauseActionId.MainMenu:
					ChangeFocus((int)ScreenID.Main);
					return;
				case PauseActionId.Resume:
					// Resume reuses Back, which for the pause screen sets deferredUnPause.
					Back(this, new EventArgs());
					return;
			}
		}

		private void ActivateMainMenu(object sender, Utils.EventArgsInteger e)
		{
			PlaySound();
			switch ((MainActionId)e.value)
			{
				case MainActionId.LaunchCampaign:
				case MainActionId.LaunchSurvival:
					// Launching only records the mode; Update opens the ocean screen afterwards.
					// LaunchCampaign and LaunchSurvival are cast straight to GameMode.ID, so their
					// values must equal those mode ids.
					deferredStartLevel = (GameMode.ID)e.value;
					return;
				case MainActionId.Settings:
					ChangeFocus((int)ScreenID.Settings);
					return;
				case MainActionId.Exit:
					callbacks.State.Exit = true;
					return;
				case MainActionId.LaunchGarage:
					ChangeFocus((int)ScreenID.PlaneGarage);
					return;
				case MainActionId.Credits:
					ChangeFocus((int)ScreenID.Credits1);
					return;
				case MainActionId.Completion:
					ChangeFocus((int)ScreenID.Completion);
					return;
			}
		}

		public override void Update(GameTime gameTime)
		{
			// Once the trial has ended, the oceans locked during the trial are made selectable.
			if (!Trial.IsTrial && !backgroundChooseValues[0].Selectable)
			{
				UpdateChooseBGLocks();
			}
			// If the trial ends while the menu is shown, the background is rebuilt from the title
			// and screen alone, which drops the trial areas.
			if (callbacks.State.Current == GameState.State.InMenu && trialBackgroundIsPresent && !Trial.IsTrial)
			{
				trialBackgroundIsPresent = false;
				GenerateParticles_TitleAndScreen();
			}
			if (callbacks.State.Current == GameState.State.InMenu)
			{
				// Emits a particle at every stored point on each tenth frame, and on the frame
				// after a focus change. For example, a change on frame 103 sets focusJustChanged
				// to 104, so frame 104 bursts as well.
				if (MaximinusGame.CurrentFrame % 10 == 0 || focusJustChanged == MaximinusGame.CurrentFrame)
				{
					foreach (Vector2 vertex in backgroundVertex)
					{
						background.AddParticle(new Vector3(vertex, 0f), Vector3.Zero);
					}
				}
			}
			base.Update(gameTime);
			// Checking that the main menu is still focused makes the ocean screen open once per
			// request.
			if (deferredStartLevel != (GameMode.ID)(-1) && ActiveScreenId == (int)ScreenID.Main)
			{
				// Saved for ActivatedChooseBG, which needs a GameTime that the event handler does
				// not receive.
				gameTimeForNewGame = gameTime;
				ChangeFocus((int)ScreenID.ChooseBG);
			}
			if (deferredUnPause)
			{
				deferredUnPause = false;
				callbacks.UnPause(gameTime);
			}
			if (deferredGoToPreviousState)
			{
				deferredGoToPreviousState = false;
				callbacks.State.ChangeToPrevious(gameTime);
			}
			if (deferredStartTimerMainMenu)
			{
				deferredStartTimerMainMenu = false;
				// The main-menu timer restarts here, with 6, rather than in ChangeFocus, because
				// only Update has a GameTime.
				timeInMainMenu.Restart(gameTime, 6f);
			}
			// ChangeFocus sets it to the next frame; it is cleared once that frame has had its
			// burst.
			if (focusJustChanged <= MaximinusGame.CurrentFrame)
				focusJustChanged = 0;
		}

		/// <summary>
		/// Only the Y button matters here; on the second credits page it starts or stops the video.
		/// </summary>
		public void HandleInput(Input.Action action)
		{
			if (action != Input.Action.Y_BUTTON)
			{
				return;
			}
			if (ActiveScreenId == (int)ScreenID.Credits2)
			{
				ToggleVideoPlay();
			}
		}

		private void ToggleVideoPlay()
		{
			// Plays the video whenever it is not playing (stopped or paused); otherwise stops it.
			if (vPlayer.State != MediaState.Playing)
			{
				vPlayer.Play(geoVideo);
				return;
			}
			vPlayer.Stop();
		}

		public bool VideoIsPlaying
		{
			get { return vPlayer.State == MediaState.Playing; }
		}

		public Texture2D VideoTex
		{
			get { return vPlayer.GetTexture(); }
		}

		public override void HandleInput(Utils.Input.ActionMenu action)
		{
			ScreenID screen = (ScreenID)ActiveScreenId;
			// In trial, left and right on the hangar and ocean screens are dropped before the base
			// sees them, so the locked choice cannot change; the ocean screen still plays the menu
			// sound.
			if (Trial.IsTrial)
			{
				if (screen == ScreenID.PlaneGarage || screen == ScreenID.ChooseBG)
				{
					if (action == Utils.Input.ActionMenu.Left || action == Utils.Input.ActionMenu.Right)
					{
						if (screen == ScreenID.ChooseBG)
						{
							PlaySound();
						}
						return;
					}
				}
			}
			// The up/down sound plays only on screens with vertical lists: main, settings and
			// pause.
			if (action == Utils.Input.ActionMenu.Up || action == Utils.Input.ActionMenu.Down)
			{
				if (screen != ScreenID.PlaneGarage && screen != ScreenID.Completion && screen != ScreenID.ChooseBG
					&& screen != ScreenID.Congrats && screen != ScreenID.Credits1 && screen != ScreenID.Credits2
					&& screen != ScreenID.Credits3 && screen != ScreenID.ExitConfirm && screen != ScreenID.PlaneUnlocked)
				{
					PlaySound();
				}
			}
			base.HandleInput(action);
		}

		/// <summary>
		/// After base.ChangeFocus, ActiveScreen is already the new screen, so the particle areas
		/// below are built for it.
		/// </summary>
		protected override void ChangeFocus(int id)
		{
			base.ChangeFocus(id);
			if (id == (int)ScreenID.Main)
			{
				deferredStartTimerMainMenu = true;
			}
			else
			{
				timeInMainMenu.Stop();
			}
			GenerateParticles_TitleAndScreen();
			GenerateParticles_Trial(id);
			focusJustChanged = MaximinusGame.CurrentFrame + 1;
		}

		/// <summary>
		/// Replaces the point list with grids over the active overlay and over a band of the title:
		/// full title width, starting 0.33 of its height above the centre and 0.66 of it tall. A
		/// 300x60 title centred at (400,100) gives the band X 250, Y 80, W 300, H 39.
		/// </summary>
		public void GenerateParticles_TitleAndScreen()
		{
			ClearBackground();
			GenerateParticles(ActiveScreen.Overlay);
			Rectangle title = ActiveScreen.OverlayTitle;
			GenerateParticles(new Rectangle((int)(title.Center.X - title.Width * 0.5f), (int)(title.Center.Y - title.Height * 0.33f), (int)(title.Width * 1f), (int)(title.Height * 0.66f)));
		}

		/// <summary>
		/// The trial areas are worked out once, the first time the main menu has focus, and are
		/// reused afterwards. Without a purchase option, the lock-notice area moves right from 160
		/// to 355 and no buy area is created.
		/// </summary>
		private void GenerateParticles_Trial(int activeScreenId)
		{
			if (Trial.IsTrial)
			{
				trialBackgroundIsPresent = true;
				if (ActiveScreenId == (int)ScreenID.Main)
				{
					bool canPurchase = Trial.UserCanPurchase(playerIndex);
					if (canPurchase && trialInfo == Rectangle.Empty)
					{
						trialInfo = new Rectangle(780, (int)(TrialInfoHeightFor720p + (draw2D.ScreenSize.Y - 720f) / 2f), 330, 5);
					}
					if (trialInfo2 == Rectangle.Empty)
					{
						trialInfo2 = new Rectangle(canPurchase ? 160 : 355, (int)(TrialInfoHeightFor720p + (draw2D.ScreenSize.Y - 720f) / 2f), 570, 5);
					}
				}
				if (trialInfo2 != Rectangle.Empty)
				{
					// The lock notice appears only on the hangar and ocean screens.
					if (activeScreenId == (int)ScreenID.PlaneGarage || activeScreenId == (int)ScreenID.ChooseBG)
					{
						GenerateParticles(trialInfo2);
					}
				}
				if (trialInfo != Rectangle.Empty && ShouldPressYToBuyBeDrawn(ActiveScreenId))
				{
					GenerateParticles(trialInfo);
				}
			}
		}

		/// <summary>
		/// Adds, without clearing, a grid of points every 50 px that always includes the far edges.
		/// Width 330 and height 5 give stepsX 7 (x offsets 0, 50 … 300, then 330) and stepsY 1
		/// (offsets 0 and 5): 16 points. Y is flipped against the screen height.
		/// </summary>
		private void GenerateParticles(Rectangle overlay)
		{
			int width = overlay.Width;
			int height = overlay.Height;
			Vector2 origin = new Vector2(overlay.X, overlay.Y);
			int stepsX = (int)(width / 50f) + 1;
			int stepsY = (int)(height / 50f) + 1;
			for (int x = 0; x <= stepsX; x++)
			{
				float offsetX = x * 50f;
				if (x == stepsX)
				{
					offsetX = width;
				}
				for (int y = 0; y <= stepsY; y++)
				{
					float offsetY = y * 50f;
					if (y == stepsY)
					{
						offsetY = height;
					}
					backgroundVertex.Add(new Vector2(origin.X + offsetX, draw2D.ScreenSize.Y - (origin.Y + offsetY)));
				}
			}
		}

		/// <summary>
		/// Empties the point list and also advances the particle system's time by 2.
		/// </summary>
		public void ClearBackground()
		{
			backgroundVertex.Clear();
			background.AddToCurrentTime(2f);
		}

		/// <summary>
		/// From a menu, the current screen is remembered and focus moves at once. From play, only
		/// wantedScreenId is set for the base to act on; the flag stored here later steers Back.
		/// </summary>
		public void ExitConfirm(bool wasInMenuBeforeExitConfirm)
		{
			this.wasInMenuBeforeExitConfirm = wasInMenuBeforeExitConfirm;
			if (wasInMenuBeforeExitConfirm)
			{
				previousFocus = ActiveScreenId;
				ChangeFocus((int)ScreenID.ExitConfirm);
				return;
			}
			wantedScreenId = (int)ScreenID.ExitConfirm;
		}

		public override Rectangle CurrentOverlay
		{
			get
			{
				Rectangle overlay = base.CurrentOverlay;
				// Enlarges the base overlay by 1.25 about its centre. A 400x200 overlay centred at
				// (640,360) becomes X 390, Y 235, W 500, H 250; Width / 2 is integer division
				// before scaling.
				return new Rectangle((int)(overlay.Center.X - overlay.Width / 2 * 1.25f), (int)(overlay.Center.Y - overlay.Height / 2 * 1.25f), (int)(overlay.Width * 1.25f), (int)(overlay.Height * 1.25f));
			}
		}

		public void SetCongratsScreen(GameMode.ID mode, int difficulty)
		{
			// Replaces the congratulations text with the message for this mode and difficulty.
			congrats.SetEntry(new MenuEntryValue<string>(0, CongratsString.Value(mode, difficulty), draw2D.Font, 0));
		}

		public void SetPlaneUnlockedScreen(Texture2D tex, string name)
		{
			planeUnlocked.SetEntry(new MenuEntryValue<TextureWithName>(0, new TextureWithName(tex, name), draw2D.Font, 0));
		}

		private void PlaySound()
		{
			Audio.PlaySFX(Audio.SFXID.Menu);
		}

		/// <summary>
		/// The extra drawing runs after the base screens and only while the game state is InMenu.
		/// </summary>
		public override void render(GameTime gameTime)
		{
			base.render(gameTime);
			if (callbacks.State.Current != GameState.State.InMenu)
			{
				return;
			}
			ScreenID screen = (ScreenID)ActiveScreenId;
			if (screen == ScreenID.Main)
			{
				draw2D.SpriteBatch.Draw(gameNameSmall, new Rectangle(155, (int)(150f + (draw2D.ScreenSize.Y - 720f) / 2f), gameNameSmall.Width, gameNameSmall.Height), mainMenu.ColorTex);
			}
			else if (screen == ScreenID.Completion)
			{
				// Builds the completion chart as text: one block per mode, one row per difficulty,
				// and one character per level, '|' when completed and a space otherwise. Blocks
				// are separated by two extra line breaks.
				string chart = "";
				for (int mode = 0; mode < Completion.nbModes; mode++)
				{
					for (int difficulty = 0; difficulty < Completion.nbDifficulty; difficulty++)
					{
						for (int level = 1; level <= Completion.nbLevels; level++)
						{
							chart += Completion.Value(mode, difficulty, level) ? "|" : " ";
						}
						chart += Utils.newLine;
					}
					chart = chart + Utils.newLine + Utils.newLine;
				}
				draw2D.DrawString(chart, new Vector2(580f, 250f + (draw2D.ScreenSize.Y - 720f) / 2f), completion.ColorStringNormal);
			}
			// The Y-to-buy image appears only in trial when a purchase is possible, and only on
			// the main, hangar and ocean screens.
			if (Trial.IsTrialAndCanPurchase(playerIndex) && ShouldPressYToBuyBeDrawn((int)screen))
			{
				draw2D.SpriteBatch.Draw(texYToBuy, new Rectangle(760, 563 + (int)(draw2D.ScreenSize.Y - 720f) / 2, texYToBuy.Width, texYToBuy.Height), ActiveScreen.ColorTex);
			}
			if (Trial.IsTrial)
			{
				if (screen == ScreenID.PlaneGarage || screen == ScreenID.ChooseBG)
				{
					bool canPurchase = Trial.UserCanPurchase(playerIndex);
					// The ocean screen shows the "others locked" image, the hangar the "full
					// version only" one. With a purchase option the image sits at x 200; without
					// one it is centred and its source is cropped to the first 485 pixels.
					draw2D.SpriteBatch.Draw(
						screen == ScreenID.ChooseBG ? texTrialOthersLocked : texOnlyWithFullVersion,
						new Rectangle(canPurchase ? 200 : (int)(draw2D.ScreenSize.X / 2f - texOnlyWithFullVersion.Width / 2), 563 + (int)(draw2D.ScreenSize.Y - 720f) / 2, texOnlyWithFullVersion.Width, texOnlyWithFullVersion.Height),
						new Rectangle(0, 0, Trial.UserCanPurchase(playerIndex) ? texOnlyWithFullVersion.Width : 485, texOnlyWithFullVersion.Height),
						ActiveScreen.ColorTex);
				}
			}
		}

		/// <summary>
		/// True for the main, hangar and ocean screens, and false for every other screen.
		/// </summary>
		private bool ShouldPressYToBuyBeDrawn(int activeScreenID)
		{
			switch (activeScreenID)
			{
				case (int)ScreenID.Main:
				case (int)ScreenID.PlaneGarage:
					return true;
			}
			return activeScreenID == (int)ScreenID.ChooseBG;
		}

		/// <summary>
		/// Max, the Campaign message on Medium, is the initial congratulations text. Value throws
		/// for any mode other than Campaign or Survival.
		/// </summary>
		public class CongratsString
		{
			private static string StartLevels = "You finished all the missions on difficulty ";
			private static string StartSurvival = "You completed the Survival on difficulty ";
			public static string Max = StartLevels + "Medium";

			public static string Value(GameMode.ID mode, int difficulty)
			{
				string str = GameMenus.DifficultyString(difficulty);
				if (mode == GameMode.ID.Campaign)
				{
					return (StartLevels + str);
				}
				if (mode != GameMode.ID.Survival)
				{
					throw new Exception("game mode unsupported " + mode);
				}
				return (StartSurvival + str);
			}
		}

		/// <summary>
		/// These values are the main menu entry ids. The first two are also cast to GameMode.ID, so
		/// their order matters.
		/// </summary>
		public enum MainActionId
		{
			LaunchCampaign,
			LaunchSurvival,
			Settings,
			Exit,
			LaunchGarage,
			Credits,
			Completion
		}

		private enum PauseActionId
		{
			Resume,
			MainMenu
		}

		/// <summary>
		/// Used as the screen ids in the constructor, and cast back from ActiveScreenId by the
		/// handlers.
		/// </summary>
		public enum ScreenID
		{
			Main,
			Settings,
			PlaneGarage,
			Pause,
			ExitConfirm,
			Credits1,
			Credits2,
			Credits3,
			Congrats,
			Completion,
			PlaneUnlocked,
			ChooseBG
		}

		/// <summary>
		/// The music and sound values are passed through to ChangeMusicOrSound; ChangePlane is the
		/// action id of the hangar entry.
		/// </summary>
		public enum SettingsActionId
		{
			ChangeDifficulty,
			ChangeInput,
			ChangeMusic,
			ChangeWarningSound,
			ChangePlaneSound,
			ChangePlane
		}
	}
}
