// Stand-in for the controller (Microsoft.Xna.Framework.Input.GamePad, shadowing MonoGame's):
// player one's pad is read from the keyboard, the other players are disconnected.
// Arrows = D-pad and left stick, Enter or Space = A, Escape = B, X = X, Y = Y, P = Start,
// Backspace = Back.
namespace Microsoft.Xna.Framework.Input
{
	public static class GamePad
	{
		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			if (playerIndex != PlayerIndex.One)
			{
				return GamePadState.Default;
			}
			KeyboardState keyboard = Keyboard.GetState();
			Buttons buttons = 0;
			if (keyboard.IsKeyDown(Keys.Enter) || keyboard.IsKeyDown(Keys.Space)) buttons |= Buttons.A;
			if (keyboard.IsKeyDown(Keys.Escape)) buttons |= Buttons.B;
			if (keyboard.IsKeyDown(Keys.X)) buttons |= Buttons.X;
			if (keyboard.IsKeyDown(Keys.Y)) buttons |= Buttons.Y;
			if (keyboard.IsKeyDown(Keys.P)) buttons |= Buttons.Start;
			if (keyboard.IsKeyDown(Keys.Back)) buttons |= Buttons.Back;
			bool up = keyboard.IsKeyDown(Keys.Up);
			bool down = keyboard.IsKeyDown(Keys.Down);
			bool left = keyboard.IsKeyDown(Keys.Left);
			bool right = keyboard.IsKeyDown(Keys.Right);
			Vector2 stick = new Vector2((right ? 1 : 0) - (left ? 1 : 0), (up ? 1 : 0) - (down ? 1 : 0));
			if (stick != Vector2.Zero)
			{
				stick.Normalize();
			}
			return new GamePadState(new GamePadThumbSticks(stick, Vector2.Zero), new GamePadTriggers(0, 0),
				new GamePadButtons(buttons),
				new GamePadDPad(Pressed(up), Pressed(down), Pressed(left), Pressed(right)));
		}

		static ButtonState Pressed(bool down)
		{
			return down ? ButtonState.Pressed : ButtonState.Released;
		}
	}
}
