using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Maximinus
{
	public static partial class Utils
	{
		/// <summary>
		/// The controller of the one player: found by a press of A or Start, then read once a
		/// frame against the state of the frame before.
		/// </summary>
		public class Input
		{
			public enum DPadButton { DPadUp, DPadDown, DPadLeft, DPadRight }

			public enum ActionMenu { Up, Down, Left, Right, Activate, Cancel, RemotePause }

			public static ActionMenu[] ActionMenuArray = (ActionMenu[])Enum.GetValues(typeof(ActionMenu));

			/// <summary>
			/// How far the stick must lean to count as a direction in the menus.
			/// </summary>
			const float stickThreshold = 0.5f;

			protected PlayerIndex playerIndex;
			protected GamePadState padState;
			GamePadState previousPadState;
			GamePadState[] previousPadStates = new GamePadState[4];
			bool padIndexFound;

			public bool PadIndexFound
			{
				get { return padIndexFound; }
			}

			public PlayerIndex PlayerIndex
			{
				get { return playerIndex; }
			}

			public void InitializePost()
			{
				padIndexFound = false;
				playerIndex = PlayerIndex.One;
				for (int i = 0; i < previousPadStates.Length; i++)
				{
					previousPadStates[i] = padGetState((PlayerIndex)i);
				}
			}

			public GamePadState padGetState(PlayerIndex playerIndex)
			{
				return GamePad.GetState(playerIndex);
			}

			/// <summary>
			/// Until a controller is found, while the condition holds, the first one on which A or
			/// Start is pressed and let go becomes the player's.
			/// </summary>
			public bool CheckPlayerIndexFoundIfCondition(GameTime gameTime, bool condition)
			{
				if (padIndexFound)
				{
					return true;
				}
				for (int i = 0; i < previousPadStates.Length; i++)
				{
					GamePadState state = padGetState((PlayerIndex)i);
					GamePadState previous = previousPadStates[i];
					previousPadStates[i] = state;
					if (condition && state.IsConnected
						&& (Released(previous, state, Buttons.A) || Released(previous, state, Buttons.Start)))
					{
						playerIndex = (PlayerIndex)i;
						padState = state;
						previousPadState = state;
						padIndexFound = true;
						return true;
					}
				}
				return false;
			}

			public void GetCurrentState()
			{
				padState = padGetState(playerIndex);
			}

			public void UpdatePreviousStates()
			{
				previousPadState = padState;
			}

			public bool isPressed(Buttons button)
			{
				return padState.IsButtonDown(button);
			}

			public bool isPressed(DPadButton button)
			{
				return DPad(padState, button) == ButtonState.Pressed;
			}

			public bool justReleased(Buttons button)
			{
				return Released(previousPadState, padState, button);
			}

			static bool Released(GamePadState previous, GamePadState current, Buttons button)
			{
				return previous.IsButtonDown(button) && current.IsButtonUp(button);
			}

			static ButtonState DPad(GamePadState state, DPadButton button)
			{
				switch (button)
				{
					case DPadButton.DPadUp: return state.DPad.Up;
					case DPadButton.DPadDown: return state.DPad.Down;
					case DPadButton.DPadLeft: return state.DPad.Left;
					default: return state.DPad.Right;
				}
			}

			/// <summary>
			/// Y up, as the stick gives it.
			/// </summary>
			static bool StickLeans(GamePadState state, DPadButton direction)
			{
				Vector2 stick = state.ThumbSticks.Left;
				switch (direction)
				{
					case DPadButton.DPadUp: return stick.Y > stickThreshold;
					case DPadButton.DPadDown: return stick.Y < -stickThreshold;
					case DPadButton.DPadLeft: return stick.X < -stickThreshold;
					default: return stick.X > stickThreshold;
				}
			}

			/// <summary>
			/// A direction triggers once when the D-pad or the left stick starts to point to it.
			/// </summary>
			bool DirectionStarted(DPadButton direction)
			{
				bool now = DPad(padState, direction) == ButtonState.Pressed || StickLeans(padState, direction);
				bool before = DPad(previousPadState, direction) == ButtonState.Pressed || StickLeans(previousPadState, direction);
				return now && !before;
			}

			public bool ButtonEventTriggered(ActionMenu action)
			{
				switch (action)
				{
					case ActionMenu.Up: return DirectionStarted(DPadButton.DPadUp);
					case ActionMenu.Down: return DirectionStarted(DPadButton.DPadDown);
					case ActionMenu.Left: return DirectionStarted(DPadButton.DPadLeft);
					case ActionMenu.Right: return DirectionStarted(DPadButton.DPadRight);
					case ActionMenu.Activate: return justReleased(Buttons.A);
					case ActionMenu.Cancel: return justReleased(Buttons.B);
				}
				return false;
			}
		}
	}
}
