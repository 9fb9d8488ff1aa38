/*
 * Turns gamepad state into game actions once per frame and passes them on through the CallBacks
 * object. Update waits for the startup delay and a detected pad, then handles the actions that
 * apply in every state: marketplace, record, exit and pause. After that it dispatches by the
 * current GameState. ButtonEventTriggered maps each Action to a pad button through padMapping.
 * D-pad steering and FIRE count while the button is held; the other actions count on release.
 * Every path past GetCurrentState ends with UpdatePreviousStates, so release checks in the next
 * frame compare against this frame.
 */
using System.Linq;   // Enumerable.Contains
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Missile_Escape___x86
{
	class Input : global::Maximinus.Utils.Input
	{
		/// <summary>
		/// Marker value with every bit set. It is returned for actions that have no single pad
		/// button.
		/// </summary>
		const Buttons invalidButton = unchecked((Buttons)(-1));

		// this has to be initialized before Maximinus.Input()
		CallBacks callbacks;

		public Input(CallBacks callbacks)
		{
			this.callbacks = callbacks;
			base.InitializePost();
			// needed to fix non-activation in Init state
			ButtonEventTriggered(Action.ACTIVATE);
		}

		// digital input inside, else not in array
		public enum Action
		{
			STEER_DIGITAL_UP,
			STEER_DIGITAL_DOWN,
			STEER_DIGITAL_LEFT,
			STEER_DIGITAL_RIGHT,
			ACTIVATE,
			FIRE,
			PAUSE,
			EXIT,
			RECORD,
			Y_BUTTON,
			ANY_COLOR_BUTTON_PRESS	// while a video is playing
		}

		public enum SteeringScheme { Radial, LeftRight }

		/// <summary>
		/// ButtonEventTriggered checks this set to send d-pad actions to DPadButton checks instead
		/// of padMapping.
		/// </summary>
		public static Action[] actionsSteerDigital = new Action[]
			{ Action.STEER_DIGITAL_DOWN, Action.STEER_DIGITAL_LEFT,
			  Action.STEER_DIGITAL_RIGHT, Action.STEER_DIGITAL_UP };

		/// <summary>
		/// ACTIVATE and FIRE share the A button. Actions not listed, such as RECORD and
		/// ANY_COLOR_BUTTON_PRESS, fall to default and get invalidButton.
		/// </summary>
		static Buttons padMapping(Action action)
		{
			switch (action)
			{
				case Action.STEER_DIGITAL_UP:
				case Action.STEER_DIGITAL_DOWN:
				case Action.STEER_DIGITAL_LEFT:
				case Action.STEER_DIGITAL_RIGHT:
					return invalidButton;
				case Action.ACTIVATE:
					return Buttons.A;
				case Action.FIRE:
					return Buttons.A;
				case Action.PAUSE:
					return Buttons.Start;
				case Action.EXIT:
					return Buttons.Back;
				case Action.Y_BUTTON:
					return Buttons.Y;
				default:
					return invalidButton;
			}
		}

		/// <summary>
		/// Returns true for this frame's state of the given action: the d-pad and FIRE while held,
		/// ANY_COLOR_BUTTON_PRESS on release of A, B, X or Y, and everything else on release of its
		/// mapped button.
		/// </summary>
		bool ButtonEventTriggered(Action action)
		{
			if (actionsSteerDigital.Contains(action))
			{
				switch (action)
				{
					case Action.STEER_DIGITAL_DOWN:
						return isPressed(DPadButton.DPadDown);
					case Action.STEER_DIGITAL_LEFT:
						return isPressed(DPadButton.DPadLeft);
					case Action.STEER_DIGITAL_RIGHT:
						return isPressed(DPadButton.DPadRight);
					case Action.STEER_DIGITAL_UP:
						return isPressed(DPadButton.DPadUp);
					default:
						return false;
				}
			}
			// Held rather than released, so firing continues while A is down, while ACTIVATE on
			// the same button fires once on release.
			if (action == Action.FIRE)
			{
				return isPressed(padMapping(action));
			}
			if (action == Action.ANY_COLOR_BUTTON_PRESS)
			{
				return justReleased(Buttons.A) || justReleased(Buttons.B)
					|| justReleased(Buttons.X) || justReleased(Buttons.Y);
			}
			return justReleased(padMapping(action));
		}

		GamePadState padGetState(PlayerIndex playerIndex, bool checkForDisco)
		{
			return base.padGetState(playerIndex);
		}

		/// <summary>
		/// Both thumbsticks go to the analog handler separately. The d-pad directions are summed,
		/// so opposite directions cancel. For example, down plus right gives (1,-1), which is
		/// normalized to about (0.707,-0.707) before it is passed on.
		/// </summary>
		void Handle_Steering()	// for States Playing, Quit Trial, Start/End Level
		{
			callbacks.HandleInput_Steering_Analog(callbacks.State.steeringScheme,
				playerIndex, padState.ThumbSticks.Left);
			callbacks.HandleInput_Steering_Analog(callbacks.State.steeringScheme,
				playerIndex, padState.ThumbSticks.Right);
			Vector2 Direction = Vector2.Zero;
			// Down adds negative Y, so this vector points Y up.
			if (ButtonEventTriggered(Action.STEER_DIGITAL_DOWN))
			{
				Direction += new Vector2(0.0f, -1.0f);
			}
			if (ButtonEventTriggered(Action.STEER_DIGITAL_UP))
			{
				Direction += new Vector2(0.0f, 1.0f);
			}
			if (ButtonEventTriggered(Action.STEER_DIGITAL_LEFT))
			{
				Direction += new Vector2(-1.0f, 0.0f);
			}
			if (ButtonEventTriggered(Action.STEER_DIGITAL_RIGHT))
			{
				Direction += new Vector2(1.0f, 0.0f);
			}
			// Skipping the zero vector keeps Vector2.Normalize from receiving a zero length.
			if (Direction != Vector2.Zero)
			{
				callbacks.HandleInput_Steering_Digital(callbacks.State.steeringScheme,
					playerIndex, Vector2.Normalize(Direction));
			}
		}

		public void Update(GameTime gameTime)
		{
			// don't process input during the first seconds
			if (gameTime.TotalRealTime.TotalSeconds < 6.0)
			{
				return;
			}
			// in QuitTrial dialog, do not re-check for pad until accepted
			if (!base.PadIndexFound && (callbacks.State.Current == GameState.State.QuitTrial))
			{
				return;
			}
			// Stops here until the base reports a player index. The condition passed is that the
			// Xbox guide is not showing.
			if (!base.CheckPlayerIndexFoundIfCondition(gameTime, Maximinus.Utils.IsXboxGuideActive == false))
				return;
			// signal to the option menu that a controller is found now
			if (!callbacks.PadIndexFound)
			{
				callbacks.PadIndexFound = true;
			}
			// Captures this frame's pad state before any button check below.
			base.GetCurrentState();
			// hard-coded input in case x360 guide visible => only handle end of guide
			// and hard-coded input for the Xbox Live Marketplace
			if (Maximinus.Utils.IsXboxGuideActive == true)
			{
				base.UpdatePreviousStates();
				return;
			}
			if (callbacks.PressYToBuy_OnScreen && ButtonEventTriggered(Action.Y_BUTTON))
			{
				Maximinus.Utils.ShowMarketPlace_DontRaiseException(playerIndex);
				// Returning here keeps the same Y release from also reaching the InMenu Y_BUTTON
				// handler later in this frame.
				base.UpdatePreviousStates();
				return;
			}
			if (ButtonEventTriggered(Action.RECORD))
			{
				GameState.Record = !GameState.Record;
			}
			// Exit is accepted only when no exit prompt is up, the background load and save have
			// both finished, no video is playing and the state is not QuitTrial.
			if (!callbacks.PromptingExit &&
				BackgroundLaunch.LoadFinished && BackgroundLaunch.SaveFinished
				&& !callbacks.VideoIsPlaying && callbacks.State.Current != GameState.State.QuitTrial &&
				ButtonEventTriggered(Action.EXIT))
			{
				callbacks.State.Exit = true;
			}
			// only trigger pause from outside quit trial dialog
			if (!callbacks.VideoIsPlaying && ButtonEventTriggered(Action.PAUSE) &&
				callbacks.State.Current != GameState.State.QuitTrial)
			{
				// Returning skips the per-state dispatch, so the Start release does nothing else
				// this frame.
				callbacks.SwitchPause(gameTime);
				base.UpdatePreviousStates();
				return;
			}
			switch (callbacks.State.Current)
			{
				case GameState.State.Init:
					if (ButtonEventTriggered(Action.ACTIVATE))
					{
						callbacks.Activate(playerIndex, gameTime);
					}
					break;
				case GameState.State.InMenu:
					if (!callbacks.VideoIsPlaying)
					{
						// Menu actions use the base class overload of ButtonEventTriggered. Y is
						// checked separately below.
						foreach (ActionMenu actionMenu in ActionMenuArray)
						{
							if (base.ButtonEventTriggered(actionMenu))
							{
								callbacks.HandleMenuAction(actionMenu);
							}
						}
						if (ButtonEventTriggered(Action.Y_BUTTON))
						{
							callbacks.HandleMenuAction(Action.Y_BUTTON);
						}
					}
					else
					{
						// While a video plays, releasing any face button is reported to the menu
						// as Y_BUTTON.
						if (ButtonEventTriggered(Action.ANY_COLOR_BUTTON_PRESS))
						{
							callbacks.HandleMenuAction(Action.Y_BUTTON);
						}
					}
					break;
				case GameState.State.StartLevel:
					Handle_Steering();
					if (ButtonEventTriggered(Action.ACTIVATE))
					{
						callbacks.Activate(playerIndex, gameTime);
					}
					break;
				// Only steering is handled here, so ACTIVATE and FIRE have no effect while the
				// dialog is up.
				case GameState.State.QuitTrial:
					Handle_Steering();
					break;
				case GameState.State.Playing:
					Handle_Steering();
					// Sent every frame with the held flag, so the handler sees both the start and
					// the stop of firing.
					callbacks.HandleIsFiring(playerIndex, ButtonEventTriggered(Action.FIRE));
					break;
				case GameState.State.EndLevel:
					Handle_Steering();
					if (ButtonEventTriggered(Action.ACTIVATE))
					{
						callbacks.Activate(playerIndex, gameTime);
					}
					break;
			}
			base.UpdatePreviousStates();
		}
	}
}
