/*
 * Runs the game's state machine through startup, menus, level countdown, play, level end and the
 * trial-exit transition. Update is called each frame and advances the current state. Change is the
 * only place that sets current: it records the previous state, disables or enables menus through
 * the callbacks, and sets up timers for the new state. Two timers are shared. currentTimer is
 * recreated on entry to every state except Init and paces countdowns and screens. gameplayTimer
 * measures the level; it is paused in menus and resumed on return.
 * GameMode.ResetMissilesBetweenLevels selects between per-level play and continuous play.
 */
using System;
using Microsoft.Xna.Framework;
using Math = System.Math;
using Trial = Maximinus.Trial;
using Utils = Maximinus.Utils;

namespace Missile_Escape___x86
{
	class GameState
	{
		public enum State
		{
			Init,
			StartLevel,
			Playing,
			EndLevel,
			InMenu,
			QuitTrial
		}
		public const float TimeForStartLevelSeconds = 3f;
		private const float IncomingWarningTimeSeconds = 1.0f;
		public const int MaxLevels = 20;
		public static int DefaultDifficulty = 1;
		public static Input.SteeringScheme DefaultSteeringScheme = Input.SteeringScheme.Radial;
		public static bool Record = false;
		/// <summary>
		/// Set only by NewGame, which must run before Update reaches Playing, because the Playing
		/// branch reads this field.
		/// </summary>
		GameMode currentMode;
		// 0 is easy, 1 medium, 2 is hard
		public int		difficulty;
		public int		currentTexPlane;
		public Input.SteeringScheme steeringScheme;
		public bool Exit = false;
		public bool ReallyQuit = false;
		public bool ReallyQuitWithTrial = false;
		State current;
		State previous;
		CallBacks callbacks;
		Maximinus.Timer currentTimer; // serves for scripting (points out when a new level starts.)
		Maximinus.Timer gameplayTimer; // when the player pressed start.
		bool levelSuccess;
		double playTime;
		public bool warningIncomingMissile;
		bool newPlaneJustUnlocked;
		/// <summary>
		/// Holds the plane number from FinishLevel until the unlock screen is shown, which in
		/// survival happens later, on entry to EndLevel.
		/// </summary>
		int planeUnlockedNumber = -1;
		public bool demoStartedInStateInit;
		float transitionQuitTrial;
		byte transitionQuitTrial_Texture;

		public static class Sounds
		{
			public static bool Music = true;
			public static bool SoundWarning = true;
			public static bool SoundPlane = true;
		}
		
		public State Current { get { return current; } }
		public State Previous { get { return previous; } }
		public Maximinus.Timer CurrentTimer { get { return currentTimer; } }
		public Maximinus.Timer GameplayTimer { get { return gameplayTimer; } }
		public bool LevelSuccess { get { return levelSuccess; } }
		public double PlayTime { get { return playTime; } }
		public float TransitionQuitTrial { get { return transitionQuitTrial; } }
		public byte TransitionQuitTrial_Texture { get { return transitionQuitTrial_Texture; } }
		public bool TransitionningToQuitTrial { get { return current == State.QuitTrial && transitionQuitTrial < 1; } }

		public GameState(CallBacks callbacks)
		{
			this.callbacks = callbacks;
			steeringScheme = DefaultSteeringScheme;
			difficulty = DefaultDifficulty;
		}

		public void Update(GameTime gameTime)
		{
			if (Trial.IsTrial) {
				// In trial mode, once real run time reaches the demo limit, any state except
				// QuitTrial is interrupted unless a video is playing. The return skips the rest of
				// this frame.
				if (gameTime.TotalRealTime.TotalMinutes >= MissileEscape.DemoTimeMinutes && current != State.QuitTrial && !callbacks.VideoIsPlaying) {
					Change(gameTime, State.QuitTrial);
					return;
				}
			}

			switch(current)
			{
				case State.QuitTrial:
					transitionQuitTrial = Utils.incrementRatio(transitionQuitTrial, 240);
					// Once the ratio reaches 1, the texture value climbs by 15 per frame, so it
					// goes from 0 to 255 in 17 frames.
					if (transitionQuitTrial == 1) {
						if (transitionQuitTrial_Texture < 255)
							transitionQuitTrial_Texture += 15;
						transitionQuitTrial_Texture = Math.Min(transitionQuitTrial_Texture, (byte)255);
						// If Trial.IsTrial no longer holds, play returns to the earlier state.
						// Otherwise the game quits after the 12-second timer set in Change runs
						// out, but not while the Xbox guide is open.
						if (!Trial.IsTrial)
							ChangeToPrevious(gameTime);
						else if (!Utils.IsXboxGuideActive && currentTimer.IsFinished(gameTime))
							ReallyQuit = true;
					}
					break;
				case State.Init:
					if (BackgroundLaunch.LoadFinished)
						Change(gameTime, State.InMenu);
					break;
				case State.InMenu:
					if (demoStartedInStateInit) {
						if (callbacks.ActiveScreenID != GameMenus.ScreenID.Main)
							demoStartedInStateInit = false;
					}

					// currentTimer restarts on every entry to InMenu. After more than 5 seconds on
					// the unlocked-plane screen, the game goes to the menu if this was the last
					// level, and to EndLevel otherwise.
					if (callbacks.ShowingNewUnlockedPlane && currentTimer.ValueSeconds(gameTime) > 5) {
						if (callbacks.CheckIfLastLevelAndSetWantedScreen(currentMode.id, difficulty))
							Change(gameTime, State.InMenu);
						else Change(gameTime, State.EndLevel);
					}
					break;
				case State.StartLevel:
					if (currentTimer.Started && currentTimer.IsFinished(gameTime))
						Change(gameTime, State.Playing);
					break;
				case State.Playing:
					// MissileAlmostIncoming is false once warningIncomingMissile is set, so the
					// warning and its sound fire once per entry to Playing.
					if (MissileAlmostIncoming(gameTime)) {
						warningIncomingMissile = true;
						callbacks.WarningAlmostIncoming();
						if (Sounds.SoundWarning)
							Audio.PlaySFX(Audio.SFXID.Warning);
					}
					bool	planeUnlocked;
					int		newPlaneNumber;
					if (gameplayTimer.IsFinished(gameTime)) {
						// An unlock is reported through the out parameters and stored, because in
						// survival it is shown only after EndLevel.
						callbacks.FinishLevel((int)currentMode.id, difficulty, out planeUnlocked, out newPlaneNumber);
						if (planeUnlocked) {
							newPlaneJustUnlocked = true;
							planeUnlockedNumber = newPlaneNumber;
						}

						if (currentMode.ResetMissilesBetweenLevels) { // original mode
							levelSuccess = true;
							if (newPlaneJustUnlocked) {
								newPlaneJustUnlocked = false;
								callbacks.GoToPlaneUnlockedScreen(planeUnlockedNumber);
								Change(gameTime, State.InMenu);
							}
							else if (callbacks.CheckIfLastLevelAndSetWantedScreen(currentMode.id, difficulty)) {
								Change(gameTime, State.InMenu);
							}
							else Change(gameTime, State.EndLevel);
						}
						else {
							// Continuous play with levels left adds a missile and re-enters
							// Playing. Since previous is then Playing, both timers restart with no
							// countdown.
							if (callbacks.CheckIfLastLevelAndSetWantedScreen(currentMode.id, difficulty)) {
								Change(gameTime, State.InMenu);
							}
							else {
								callbacks.AddMissileWhilePlaying(gameTime);
								Change(gameTime, State.Playing);
							}
						}
					}
					break;
				case State.EndLevel:
					break;
			}
		}

		public void NewGame(GameTime gameTime, GameMode mode, MissileEscape.BackgroundChoose.ID chosenBG)
		{
			levelSuccess = false;
			callbacks.ResetLevels();
			currentMode = mode;
			MissileEscape.BackgroundChoose.NewGameChoiceIs(chosenBG);
			Change(gameTime, State.StartLevel);
		}
		
		public void ChangeToPrevious(GameTime gameTime)
		{
			Change(gameTime, previous);
		}
		
		public void Change(GameTime gameTime, State newState)
		{
			// Menus are disabled only when leaving InMenu for another state. Re-entering InMenu
			// keeps them.
			if (current == State.InMenu && newState != State.InMenu) // leaving menus
				callbacks.DisableMenus();

			previous = current;
			current = newState;
			switch(current)
			{
				case State.QuitTrial:
					currentTimer = new Maximinus.Timer(gameTime, 12f);
					break;
				case State.InMenu:
					// Leaving play for the menu pauses gameplayTimer. The Playing case resumes it
					// when previous is InMenu.
					if(previous == State.Playing)
						gameplayTimer.Pause(gameTime);
					callbacks.EnableMenus();
					currentTimer = new Maximinus.Timer(gameTime, TimeForStartLevelSeconds);
					break;
				case State.StartLevel:
					newPlaneJustUnlocked = false;
					if (!currentMode.ResetMissilesBetweenLevels) {
						// Continuous mode keeps the background when coming back from the menu and
						// changes it otherwise. Survival then restarts.
						if (previous != State.InMenu)
							MissileEscape.BackgroundChoose.ChangeLevel();
						callbacks.ResetSurvival(gameTime);
					}
					else {
						// The level advances only after a success, and levelSuccess is cleared
						// straight away. When it is false, the same level restarts.
						if (levelSuccess) {
							MissileEscape.BackgroundChoose.ChangeLevel();
							callbacks.NextLevel();
							levelSuccess = false;
						}
						callbacks.ResetTailSmoke();
						callbacks.Reset(gameTime);
					}
					currentTimer = new Maximinus.Timer(gameTime, TimeForStartLevelSeconds);
					break;
				case State.Playing:
					warningIncomingMissile = false;
					callbacks.WarningAlmostIncomingReset();
					// currentTimer and gameplayTimer both run for the mode's success time, but
					// only gameplayTimer survives pauses, and the missile warning reads it.
					currentTimer = new Maximinus.Timer(gameTime, currentMode.TimeForSuccesSeconds);
					// Coming back from the menu keeps the elapsed play time. Any other entry
					// starts a fresh gameplayTimer.
					if(previous == State.InMenu)
						gameplayTimer.UnPause(gameTime);
					else gameplayTimer = new Maximinus.Timer(gameTime, currentMode.TimeForSuccesSeconds);
					break;
				case State.EndLevel:
					// playTime is read before the timer is paused, so it covers the time up to the
					// end of play.
					playTime = gameplayTimer.ValueSeconds(gameTime);
					if(!gameplayTimer.Paused)
						gameplayTimer.Pause(gameTime);
					currentTimer = new Maximinus.Timer(gameTime, 5f);
					if (previous == State.Playing)
						if (currentMode.id == GameMode.ID.Survival)
							Audio.PlaySFX(Audio.SFXID.Explosion);
					// This nested Change runs before the outer switch returns, so afterwards
					// previous is EndLevel and current is InMenu.
					if (currentMode.id == GameMode.ID.Survival && newPlaneJustUnlocked) {
						newPlaneJustUnlocked = false;
						callbacks.GoToPlaneUnlockedScreen(planeUnlockedNumber);
						Change(gameTime, State.InMenu);
					}
					break;
			}
		}

		public bool MissileUpdateTargeting(GameTime gameTime)
		{
			// In per-level mode, targeting waits for 0.45 s of gameplayTimer. Continuous mode
			// targets at once.
			return !currentMode.ResetMissilesBetweenLevels || GameplayTimer.ValueSeconds(gameTime) > 0.45f; // to auto target and shoot from the very beginning
		}

		public bool MissileAlmostIncoming(GameTime gameTime)
		{
			// True in continuous play, not on the last level and not yet warned, when less than 1
			// s remains on gameplayTimer. For example, with a 30 s success time it turns true once
			// more than 29 s have run.
			return !warningIncomingMissile && !callbacks.IsLastLevel && Current == State.Playing && !currentMode.ResetMissilesBetweenLevels && gameplayTimer.RemainingSeconds(gameTime) < IncomingWarningTimeSeconds;
		}
	}
}
