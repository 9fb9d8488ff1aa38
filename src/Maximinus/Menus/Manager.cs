using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Maximinus.Menus
{
	/// <summary>
	/// Holds the screens and shows one at a time while enabled. Enable opens the wanted screen
	/// (then the wanted id goes back to the main screen, id 0); Disable hides every screen and
	/// leaves ActiveScreen on the last one shown. Input and drawing go to the active screen while
	/// it is shown.
	/// </summary>
	public class Manager
	{
		protected Drawing2D draw2D;
		protected int wantedScreenId;
		readonly List<Screen> screens = new List<Screen>();
		Screen activeScreen;

		public Manager(Drawing2D draw2D)
		{
			this.draw2D = draw2D;
		}

		public void AddScreen(Screen screen)
		{
			screens.Add(screen);
		}

		public Screen ActiveScreen
		{
			get { return activeScreen; }
		}

		/// <summary>
		/// -1 until a screen has been shown.
		/// </summary>
		public int ActiveScreenId
		{
			get { return activeScreen != null ? activeScreen.Id : -1; }
		}

		public int WantedScreenId
		{
			get { return wantedScreenId; }
			set { wantedScreenId = value; }
		}

		bool Showing
		{
			get { return activeScreen != null && activeScreen.state != Screen.State.Hidden; }
		}

		public void Enable()
		{
			int id = wantedScreenId;
			wantedScreenId = 0;
			ChangeFocus(id);
		}

		public void Disable()
		{
			foreach (Screen screen in screens)
			{
				screen.Hide();
			}
		}

		public virtual void Update(GameTime gameTime)
		{
			if (Showing)
			{
				activeScreen.Update(gameTime);
			}
		}

		public virtual void HandleInput(Utils.Input.ActionMenu action)
		{
			if (Showing)
			{
				activeScreen.HandleInput(action);
			}
		}

		/// <summary>
		/// Draws into the SpriteBatch the caller has begun.
		/// </summary>
		public virtual void render(GameTime gameTime)
		{
			if (Showing)
			{
				activeScreen.Draw();
			}
		}

		/// <summary>
		/// The active screen's Overlay, Empty when no screen is shown.
		/// </summary>
		public virtual Rectangle CurrentOverlay
		{
			get { return Showing ? activeScreen.Overlay : Rectangle.Empty; }
		}

		protected virtual void ChangeFocus(int id)
		{
			if (activeScreen != null)
			{
				activeScreen.Hide();
			}
			activeScreen = screens.Find(screen => screen.Id == id);
			activeScreen.Show();
		}
	}
}
