/*
 * Holds the game objects, state, menus, particle systems, graphics device and user data handed
 * over by Initialize, and exposes properties and methods that read or change them. Most members
 * dereference these fields, so Initialize must run first. The settings changers write into
 * GameState and, when asked, push the values into userdata.settings through UpdateUserData.
 * LoadUserData reads the settings from disk and replays them through the same changers without
 * writing back. FinishLevel records completion, refreshes the settings and menus, and hands the
 * save to BackgroundLaunch so it runs on a worker thread.
 */
using System;
using Maximinus;
using Maximinus.Menus;
using static Maximinus.Utils;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

namespace Missile_Escape___x86
{
    // contains all callbacks / all methods that modify the game content, but not always.
    class CallBacks
    {
        /// <summary>
        /// Missile count that ResetLevels sets when no stress test is requested. nbMissiles doubles
        /// as the level number, since NextLevel increments it and IsLastLevel compares it with
        /// MaxLevels.
        /// </summary>
        const int debugNbMissilesInit = 1;

        Objects objects;
        GameState state;
        GameMenus menus;
        MissileEscape.ParticleSystems particleSystems;
        GraphicsDevice graphicsDevice;
        UserData userdata;

        /// <summary>
        /// When set, the next ResetLevels jumps straight to MaxLevels missiles and clears the flag,
        /// so it affects a single reset. Initialize sets it to false.
        /// </summary>
        public bool DebugStressTest;

        public GameMenus.ScreenID ActiveScreenID
        {
            get { return (GameMenus.ScreenID)menus.ActiveScreenId; }
        }

        public bool ShouldUpdateObjects
        {
            // True in every state except InMenu, including Init and QuitTrial.
            get { return !(state.Current == GameState.State.InMenu); }
        }

        public bool ShouldRenderObjects
        {
            // The three level states, plus the transition into QuitTrial so objects stay drawn
            // while that transition runs.
            get { return state.Current == GameState.State.StartLevel || state.Current == GameState.State.Playing || state.Current == GameState.State.EndLevel || state.TransitionningToQuitTrial; }
        }

        public bool ShouldPlayEngineSound
        {
            get
            {
                // Same states as ShouldRenderObjects, but the engine is silenced once the plane is
                // dead.
                return
                    (state.Current == GameState.State.StartLevel
                    || state.Current == GameState.State.Playing
                    || state.Current == GameState.State.EndLevel
                    || state.TransitionningToQuitTrial)
                    && !objects.plane.Dead;
            }
        }

        public bool VideoIsPlaying
        {
            // Returns false while menus is null, so it can be queried before Initialize.
            get { return menus != null ? menus.VideoIsPlaying : false; }
        }

        public bool PressYToBuy_OnScreen
        {
            get
            {
                if (menus == null)
                {
                    return false;
                }

                if (state.Current == GameState.State.InMenu)
                {
                    if (menus.IsActive_MainMenu)
                    {
                        return true;
                    }
                    if (menus.IsActive_PlaneHangar)
                    {
                        return true;
                    }
                    if (menus.IsActive_ChooseBG)
                    {
                        return true;
                    }
                }
                // In QuitTrial the prompt counts as shown only once the transition into that state
                // has ended.
                if (state.Current == GameState.State.QuitTrial && !state.TransitionningToQuitTrial)
                {
                    return true;
                }
                return false;
            }
        }

        public void Initialize(Objects objects, GameState state, GameMenus menus, MissileEscape.ParticleSystems particleSystems, GraphicsDevice graphicsDevice, UserData userdata)
        {
            this.objects = objects;
            this.state = state;
            this.menus = menus;
            this.particleSystems = particleSystems;
            this.graphicsDevice = graphicsDevice;
            this.userdata = userdata;

            DebugStressTest = false;
        }

        public GameState State
        {
            get { return state; }
        }

        public bool PadIndexFound
        {
            get { return objects.padIndexFound; }
            set { objects.padIndexFound = value; }
        }

        public bool PlaneTailAdditiveBlending
        {
            get { return particleSystems.tailSmokePlane.AdditiveBlending; }
            set { particleSystems.tailSmokePlane.AdditiveBlending = value; }
        }

        public bool MissileTailAdditiveBlending
        {
            get { return particleSystems.tailSmokeMissile.AdditiveBlending; }
            set { particleSystems.tailSmokeMissile.AdditiveBlending = value; }
        }

        // these two functions have nothing to do with menus.
        // Menus handling code must be placed in GameMenus class
        #region game
        public bool Demo(GameTime gameTime) 
        {
            // && binds tighter than ||. The result is true after frame 60 while still in Init, or
            // in InMenu when the menu was entered from Init with a demo already started there, or
            // when the main-menu timer has started and elapsed. For example, at frame 61 in Init
            // it returns true.
            return (state.Current == GameState.State.Init && MaximinusGame.CurrentFrame > 60)
                || (state.Current == GameState.State.InMenu && (state.Previous == GameState.State.Init && state.demoStartedInStateInit || menus.ActiveScreenId == (int)GameMenus.ScreenID.Main && menus.TimeInMainMenu.Started && menus.TimeInMainMenu.IsFinished(gameTime)));
        }

        public bool ShowingNewUnlockedPlane
        {
            get { return state.Current == GameState.State.InMenu && menus.ActiveScreenId == (int)GameMenus.ScreenID.PlaneUnlocked; }
        }
        #endregion

        #region input
        public void HandleInput_Steering_Analog(Input.SteeringScheme scheme, PlayerIndex playerIndex, Vector2 thumbstick)
        {
            // Dead zone: a stick at (0.2, 0.2) has length of about 0.28 and is ignored, while
            // (0.3, 0) passes.
            if (thumbstick.Length() < 0.3f)
            {
                return;
            }

            switch (scheme)
            {
                default:
                    return;
                case Input.SteeringScheme.Radial:
                    // Radial steers toward the stick direction after MyMath.Vector2InvertY.
                    // LeftRight uses only the horizontal axis scaled by 0.75, so a full push with
                    // X = 1 gives a command of 0.75.
                    objects.plane.SteerToWantedDirection(MyMath.Vector2InvertY(thumbstick));
                    break;
                case Input.SteeringScheme.LeftRight:
                    objects.plane.Steer_RadioCommand(thumbstick.X * 0.75f);
                    break;
            }
        }

        public void HandleInput_Steering_Digital(Input.SteeringScheme scheme, PlayerIndex playerIndex, Vector2 direction)
        {
            // Both schemes are routed to the analog handler, so a digital direction also goes
            // through the 0.3 dead zone there and a zero direction is dropped.
            switch (scheme)
            {
                default:
                    return;
                case Input.SteeringScheme.Radial:
                    HandleInput_Steering_Analog(scheme, playerIndex, direction);
                    break;
                case Input.SteeringScheme.LeftRight:
                    HandleInput_Steering_Analog(scheme, playerIndex, direction);
                    break;
            }
        }

        public void NextLevel()
        {
            // The missile count stops at MaxLevels, which is also the value IsLastLevel tests for.
            if (objects.nbMissiles < GameState.MaxLevels)
            {
                ++objects.nbMissiles;
            }
        }

        public void ResetLevels()
        {
            // The stress test jumps straight to the last level and is consumed here. Otherwise
            // play restarts from debugNbMissilesInit missiles.
            if (DebugStressTest)
            {
                objects.nbMissiles = GameState.MaxLevels;
                DebugStressTest = false;
            }
            else
            {
                objects.nbMissiles = debugNbMissilesInit;
            }
        }

        // nbMissiles have to be set before calling this
        public void Reset(GameTime gameTime) 
        {
            // Missiles are reset before the plane, which takes the current missile count and
            // difficulty.
            objects.ResetMissiles(gameTime);
            objects.plane.Reset(objects.nbMissiles, state.difficulty);
        }

        public void ResetSurvival(GameTime gameTime) 
        {
            // Survival always restarts from one missile, whatever the level progress.
            objects.nbMissiles = 1;
            Reset(gameTime);
        }

        public void ResetTailSmoke()
        {
            objects.ResetTailSmoke();
        }

        public void Activate(PlayerIndex playerIndex, GameTime gameTime)
        {
            // Only StartLevel goes to Playing and EndLevel goes back to StartLevel. Every other
            // state ignores activation.
            switch (state.Current)
            {
                case GameState.State.StartLevel:
                    state.Change(gameTime, GameState.State.Playing);
                    return;
                case GameState.State.EndLevel:
                    state.Change(gameTime, GameState.State.StartLevel);
                    return;
            }
        }

        public void HandleMenuAction(Maximinus.Utils.Input.ActionMenu action)
        {
            // RemotePause is swallowed here and never reaches the menus.
            if (action == Maximinus.Utils.Input.ActionMenu.RemotePause)
            {
                return;
            }

            menus.HandleInput(action);
        }

        public void HandleMenuAction(Input.Action action)
        {
            menus.HandleInput(action);
        }
        #endregion

        #region menu

        public void EnableMenus()
        {
            // Pushes the current settings into the menus before enabling them, so the displayed
            // options match the game state.
            menus.UpdateValues(state.difficulty, (int)state.steeringScheme, state.currentTexPlane, GameState.Sounds.Music, GameState.Sounds.SoundWarning, GameState.Sounds.SoundPlane);
            menus.Enable();
        }

        public void DisableMenus()
        {
            // prevents weird transition between 2 menus with background
            menus.ClearBackground();
            menus.Disable();
        }

        public void ChangeInput(int newInputScheme, bool update)
        {
            // The int is the enum's underlying value; EnableMenus and UpdateUserData convert it
            // back with (int).
            state.steeringScheme = (Input.SteeringScheme)newInputScheme;

            // LoadUserData passes false so that replaying stored settings does not write them back
            // into userdata.settings.
            if (update)
            {
                UpdateUserData();
            }
        }

        #region sound
        public void ChangeMusicOrSound(GameMenus.SettingsActionId settingsID, bool newValue, bool update)
        {
            switch (settingsID)
            {
                case GameMenus.SettingsActionId.ChangeMusic:
                    GameState.Sounds.Music = newValue;
                    break;
                case GameMenus.SettingsActionId.ChangeWarningSound:
                    GameState.Sounds.SoundWarning = newValue;
                    break;
                case GameMenus.SettingsActionId.ChangePlaneSound:
                    GameState.Sounds.SoundPlane = newValue;
                    break;
                default:
                    // Only the three sound toggles are accepted; any other id throws.
                    throw new Exception("settings id unsupported : " + settingsID);
            }

            if (update)
            {
                UpdateUserData();
            }
        }
        #endregion

        #region plane
        public void ChangePlane(int newPlane, bool update)
        {
            state.currentTexPlane = newPlane;
            // Also swaps the live plane's texture, so the choice shows at once and not only in the
            // stored settings.
            objects.SetPlaneTex(state.currentTexPlane);

            if (update)
            {
                UpdateUserData();
            }
        }
        #endregion

        public void ChangeDifficulty(int newDifficulty, bool update)
        {
            state.difficulty = newDifficulty;

            if (update)
            {
                UpdateUserData();
            }
        }

        void UpdateUserData()
        {
            // Gathers difficulty, steering, plane, Completion.SaveData and the three sound flags
            // into one settings update. Writing to storage is done by SaveUserData.
            userdata.settings.Update(state.difficulty, (int)state.steeringScheme, state.currentTexPlane, Completion.SaveData, GameState.Sounds.Music, GameState.Sounds.SoundWarning, GameState.Sounds.SoundPlane);
        }

        public void LoadUserData()
        {
            // Reads from disk first so the replay below sees the stored values. Each change passes
            // update false so nothing feeds back. BackgroundLaunch.Load runs this method on a
            // worker thread.
            userdata.settings.LoadFromDisk();
            
            ChangeDifficulty(userdata.settings.Difficulty, false);
            ChangePlane(userdata.settings.Plane, false);

            ChangeInput(userdata.settings.Steering, false);
            
            ChangeMusicOrSound(GameMenus.SettingsActionId.ChangeMusic, userdata.settings.EnableMusic, false);
            ChangeMusicOrSound(GameMenus.SettingsActionId.ChangeWarningSound, userdata.settings.EnableSoundWarning, false);
            ChangeMusicOrSound(GameMenus.SettingsActionId.ChangePlaneSound, userdata.settings.EnableSoundPlane, false);

            // Completion is restored last, and the menus are then refreshed to show it.
            Completion.Load(userdata.settings.CompletionData);
            menus.UpdateCompletion();
        }

        public void SaveUserData()
        {
            // Called by BackgroundLaunch.Save on its worker thread, after UpdateUserData has
            // filled the settings.
            userdata.settings.SaveToDrive();
        }
        #endregion

        public void ChangeDebugCollision(bool newValue)
        {
            objects.debugCollision = newValue;
        }

        public bool IsPaused
        {
            get { return state.Current == GameState.State.InMenu && menus.ActiveScreenId == (int)GameMenus.ScreenID.Pause; }
        }

        public void HandleIsFiring(PlayerIndex playerIndex, bool value)
        {
        }

        public void AddMissileWhilePlaying(GameTime gameTime)
        {
            objects.AddMissileWhilePlaying(gameTime);
        }

        #region pause
        public void UnPause(GameTime gameTime)
        {
            // Returns to the state that was active before the pause menu was entered.
            state.ChangeToPrevious(gameTime);
        }

		// This is used by Android, when the application is about to exit.
		// See also : MissileEscape Update(), State Update()
        public void SwitchPause(GameTime gameTime)
        {
            // Toggles: unpauses from the pause screen, or pauses from one of the three level
            // states. Any other state, such as another menu, is left unchanged.
            if (IsPaused)
            {
                UnPause(gameTime);
            }
            else if (state.Current == GameState.State.Playing || state.Current == GameState.State.StartLevel || state.Current == GameState.State.EndLevel)
            {
                // The wanted screen is set before the state change so the menu opens on the Pause
                // screen.
                menus.WantedScreenId = (int)GameMenus.ScreenID.Pause;
                state.Change(gameTime, GameState.State.InMenu);
            }
        }
        #endregion

        public void Screenshot()
        {
            new Screenshot(graphicsDevice, MissileEscape.GameName);
        }

        public bool PromptingExit
        {
            get { return State.Current == GameState.State.InMenu && menus.ActiveScreenId == (int)GameMenus.ScreenID.ExitConfirm; }
        }

        public void WarningAlmostIncoming()
        {
            // Places the alert where gamePlayArea reports the next survival missile entering
            // relative to the plane. WarningAlmostIncomingReset puts it back at Vector2.Zero.
            objects.missileAlert.Pos = objects.gamePlayArea.MissileInsertionInfoSurvival(objects.plane.Position);
        }

        public void WarningAlmostIncomingReset()
        {
            objects.missileAlert.Pos = Vector2.Zero;
        }

        #region end of level
        /// <summary>
        /// if last level (end of career or survival), set WantedScreenId to Congrats
        /// </summary>
        /// <returns>new screen set or not</returns>
        public bool CheckIfLastLevelAndSetWantedScreen(GameMode.ID mode, int difficulty)
        {
            // NextLevel caps nbMissiles at MaxLevels, so once this becomes true it stays true
            // until the count is reset.
            if (IsLastLevel)
            {
                menus.WantedScreenId = (int)GameMenus.ScreenID.Congrats;
                menus.SetCongratsScreen(mode, difficulty);
                return true;
            }
            return false;
        }

        public void GoToPlaneUnlockedScreen(int planeUnlockedNumber)
        {
            menus.WantedScreenId = (int)GameMenus.ScreenID.PlaneUnlocked;
            // planeUnlockedNumber indexes both objects.texPlane and Plane.Textures, so it must be
            // valid for both arrays.
            menus.SetPlaneUnlockedScreen(objects.texPlane[planeUnlockedNumber], Plane.Textures[planeUnlockedNumber].name);
        }

        public bool IsLastLevel
        {
            get { return objects.nbMissiles == GameState.MaxLevels; }
        }

        public void FinishLevel(int mode, int difficulty, out bool newPlaneJustUnlocked, out int planeUnlockedNumber)
        {
            // also sets NextLevelNumber for intro screens
            Completion.FinishLevel(mode, difficulty, objects.nbMissiles, out newPlaneJustUnlocked, out planeUnlockedNumber);
            // The order matters: Completion is updated first so UpdateUserData captures the new
            // Completion.SaveData, then the menus are refreshed, then the save starts in the
            // background. That save is skipped if a previous one is still running.
            UpdateUserData();
            menus.UpdateCompletion();

            BackgroundLaunch.Save(this);
        }
        #endregion
    }
}
