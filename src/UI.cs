/*
 * Draws the in-game level and timer display and loads textures into a public Textures holder. The
 * constructor measures the fixed strings once and places the info overlay relative to the play
 * area's end point. LoadContent must run before drawing, because it creates the textures and the
 * timer's content. DrawGameInfo is called per frame with values from GameState. It draws the level
 * label, the timer and, at level end, the clear and press prompts. SourceRectangleCountdownNumbers
 * selects one digit cell from the countdown strip.
 */
using SpriteBatch = Microsoft.Xna.Framework.Graphics.SpriteBatch;
using SpriteFont = Microsoft.Xna.Framework.Graphics.SpriteFont;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
using TextureUtils = Maximinus.Utils.Textures;
using Trial = Maximinus.Trial;
using Color = Microsoft.Xna.Framework.Color;
using Point = Microsoft.Xna.Framework.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using ContentManager = Microsoft.Xna.Framework.Content.ContentManager;
using System.Collections.Generic;

namespace Missile_Escape___x86
{
	internal class UI
	{
		public class Textures
		{
			public Texture2D countDownNumbers;
			public Texture2D buttonA;
			public Texture2D credits1;
			public Texture2D credits2;
			public Texture2D credits3;
			public Texture2D reallyQuit;
			public Texture2D gameName;
			public Texture2D gameNameSmall;
			public Texture2D pressYtobuy;
			public Texture2D onlyWithFullVersion;
			public Texture2D quitTrial;
			public Texture2D quitTrial_pressYtobuy;
			public Texture2D trialOthersLocked;
			public List<Texture2D> chooseBG;
			public Rectangle gameNameRect;

			public Textures()
			{
			}
		}

		private const string texDir = "textures/";
		private static string strLevel = "Level ";
		private static string strClear = "C L E A R";
		public static string strPressA = "Press";
		
		/// <summary>
		/// Positions at which DrawGameInfo adds background particles every tenth frame.
		/// </summary>
		private List<Vector2> backgroundVertex;

		private Maximinus.Drawing2D draw2D;
		
		public Textures textures = new Textures();

		private Vector2 strLevelSize;
		private Vector2 strClearSize;
		private Vector2 strPressASize;
		private Rectangle gameInfoOverlay;
		private Maximinus.ParticleSystem3D background;
		private Maximinus.UITimer timer;
		private Rectangle timerRect;
		public static Rectangle ButtonARect = new Rectangle(26, 7, 38, 38);
		/// <summary>
		/// Static initializers run in textual order, so ButtonARect must stay above this line. The
		/// origin is its centre, (19, 19), so the button is drawn centred on the given position.
		/// </summary>
		public static Vector2 ButtonAOrigin = new Vector2(ButtonARect.Width/2, ButtonARect.Height/2);

		public UI(Maximinus.ParticleSystem3D background, Maximinus.Drawing2D draw2D, GamePlayArea gamePlayArea)
		{
			this.draw2D = draw2D;
			this.background = background;
			backgroundVertex = new List<Vector2>();
			strLevelSize = draw2D.Font.MeasureString(strLevel);
			strClearSize = draw2D.Font.MeasureString(strClear);
			strPressASize = draw2D.Font.MeasureString(strPressA);
			Vector2 size = new Vector2(130f, 130f);
			// The overlay is 130x130, placed 100 px left of and 80 px above the play area's end
			// point. For example, an end point of (1180, 640) gives a rectangle at (950, 430).
			gameInfoOverlay = new Rectangle((int)(gamePlayArea.EndPoint.X - 100f - size.X), (int)(gamePlayArea.EndPoint.Y - 80f - size.Y), (int)size.X, (int)size.Y);
			// The 100x100 timer sits 15 px right of and 40 px below the overlay's corner.
			timerRect = new Rectangle(gameInfoOverlay.X + 15, gameInfoOverlay.Y + 40, 100, 100);
			this.timer = new Maximinus.UITimer();
		}

		public void LoadContent(ContentManager content)
		{
			textures.countDownNumbers = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "countdown_numbers");
			timer.LoadContent(content);
			
			textures.reallyQuit = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "really-quit");

			textures.buttonA = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "buttonA");

			textures.credits1 = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "credits1");
			textures.credits2 = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "credits2");
			textures.credits3 = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "credits3");

			textures.chooseBG = new List<Texture2D>();
			textures.chooseBG.Add(TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "chooseBGAlternate"));
			textures.chooseBG.Add(TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "chooseBGAtlantic"));
			textures.chooseBG.Add(TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "chooseBGPacific"));

			textures.gameName = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "gameName");
			textures.gameNameSmall = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "gameNameSmall");
			// Centres the title on screen. For example, a 1280x720 screen and a 600x200 texture
			// put it at (340, 260).
			textures.gameNameRect = new Rectangle((int)(draw2D.ScreenSize.X/2 - textures.gameName.Width/2), (int)(draw2D.ScreenSize.Y/2 - textures.gameName.Height/2), textures.gameName.Width, textures.gameName.Height);
			textures.pressYtobuy = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "trial-pressYtobuy");
			textures.onlyWithFullVersion = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "trial-onlyWithFullVersion");

			textures.quitTrial = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "quitTrial");
			textures.quitTrial_pressYtobuy = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "quitTrial-pressYtobuy");
			textures.trialOthersLocked = TextureUtils.LoadTex(content, texDir, TextureUtils.TexSize.Small, "trial-othersLocked");
		}

		public Rectangle SourceRectangleCountdownNumbers(int number)
		{
			// The countdown texture is a vertical strip of square cells, each as wide as the
			// texture. Number n selects the cell at y = (n-1)*width: with width 64, number 3 gives
			// a 64x64 cell at y 128. Numbers below 1 give a rectangle above the texture.
			Rectangle number_src = new Rectangle(0, 0, textures.countDownNumbers.Width, textures.countDownNumbers.Width);
			number_src.Y = number_src.Y + ((number - 1) * (textures.countDownNumbers.Width));
			return number_src;
		}

		public void DrawGameInfo(int levelNum, float timeRemainingRatio, int remainingSec, GameState.State state, bool isPaused, bool levelSucces)
		{
			// The level label shows during play, countdown and level end, and while paused.
			if (state == GameState.State.Playing || state == GameState.State.StartLevel || state == GameState.State.EndLevel || isPaused) {
				string s = levelNum.ToString("0");
				// The number is measured at the 2x scale it is drawn with. totalSize lets the
				// label and number be centred together on the overlay.
				Vector2 sizeNumLevel = draw2D.Font.MeasureString(s)*2f;
				Vector2 totalSize = new Vector2(strLevelSize.X + sizeNumLevel.X, sizeNumLevel.Y);
				// Particles are added only on frames whose number is a multiple of 10.
				if (Maximinus.MaximinusGame.CurrentFrame % 10 == 0) {
					foreach (Vector2 pos in backgroundVertex) {
						background.AddParticle(new Vector3(pos, 0f), Vector3.Zero);
					}
				}

				draw2D.DrawString(strLevel, new Vector2(gameInfoOverlay.Center.X - totalSize.X/2, gameInfoOverlay.Bottom - 120 - strLevelSize.Y/2), Color.Black);
				draw2D.DrawString(s, new Vector2(gameInfoOverlay.Center.X - totalSize.X/2 + strLevelSize.X, gameInfoOverlay.Bottom - 120 - sizeNumLevel.Y/2), Color.Black, 2f);
			}
			// A ratio of -1 hides the timer while paused. The timer also stays visible at a failed
			// level end. render gets the elapsed fraction: 0.25 remaining becomes 0.75.
			if (state == GameState.State.Playing || (isPaused && timeRemainingRatio != -1) || (state == GameState.State.EndLevel && !levelSucces))
				timer.render(draw2D.SpriteBatch, timerRect, new Color(Color.Red, 128), 1f - timeRemainingRatio, remainingSec, draw2D.Font, 2.5f);
			float		ratio;
			
			switch (state) {
			case GameState.State.EndLevel:
				// One pulsing ratio drives the select effect of both prompts, so they pulse
				// together.
				ratio = Maximinus.MaximinusGame.PulsingRatioSmooth(1f);
				if (levelSucces)
					draw2D.DrawStringWithSelectEffect(strClear, new Vector2(draw2D.ScreenSize.X*0.45f, draw2D.ScreenSize.Y/2), new Color(Color.Green, 128), Color.White, 1.5f, ratio);
				// On failure, the prompt sits in the overlay below the clear text's height. On
				// success, it moves to 45% of screen width and 60% of screen height, with the
				// button at 56% width on the same row.
				draw2D.DrawStringWithSelectEffect(strPressA, !levelSucces ? new Vector2(gameInfoOverlay.Center.X - strPressASize.X/2 - 20, gameInfoOverlay.Top + 120 + strClearSize.Y) : new Vector2(draw2D.ScreenSize.X*0.45f, draw2D.ScreenSize.Y*0.6f), new Color(Color.Black, 128), Color.White, 1f, ratio);
				draw2D.SpriteBatch.Draw(textures.buttonA, !levelSucces ? new Vector2(gameInfoOverlay.Center.X + 60, gameInfoOverlay.Top + 120 + strClearSize.Y + strPressASize.Y/2) : new Vector2(draw2D.ScreenSize.X*0.56f, draw2D.ScreenSize.Y*0.6f + strPressASize.Y/2), null, Color.White, 0f, ButtonAOrigin, 1f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
				break;
			}
		}
	}
}
