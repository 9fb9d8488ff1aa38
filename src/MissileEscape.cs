/*
 * Runs the game's top-level loop. The constructor sets up gamer services, a 1280x720 device and
 * six particle systems as components. Initialize loads the splash logo and builds a water scene
 * (sky sphere, column, water plane) seen through one fixed overhead camera. LoadContent wires the
 * shared CallBacks, GameState, drawing, objects, UI, menus, input and save data together. Update
 * holds gameplay back until a one-time post-init and the storage-device start-up sequence have
 * passed, then advances the state machine, objects, demo and menus. Draw shows only the video
 * frame while a video plays; otherwise it draws the scene after five seconds and lays the sliding
 * splash over it for the first seven.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Maximinus;
using static Maximinus.Utils;

namespace Missile_Escape___x86
{	
	/// <summary>
	/// Most decisions in Update and Draw read the GameState and CallBacks created in LoadContent,
	/// so neither may run meaningful logic before LoadContent has finished.
	/// </summary>
	public class MissileEscape : MaximinusGame
	{
		// game stuff
		public static string GameName = "Missile Escape";
				
		// fix fps
		public static bool FixedTimeStep = false;
		
		// for the video
		public static float DemoTimeMinutes = 4.0f;
		
		// for the splash screen
        public const float splashScreenDurationSec = 6.0f;
        /// <summary>
        /// Length of the slide-out at the end of the splash; Draw divides by it, so it must stay
        /// above zero.
        /// </summary>
        public const float splashScreenTransitionSec = 1.0f;

		// regular stuff
		private GraphicsDeviceManager graphics;
		/// <summary>
		/// Shared with Drawing2D; created in LoadContent, so nothing can draw sprites before that.
		/// </summary>
		private SpriteBatch spriteBatch;
		// for splashscreen		
		private Texture2D maximinus;
		private Texture2D texQuitTrial;
		
		// states
		// input handling
		private Input input;
		// draw
		private Drawing2D draw2D;
		// to store the callback delegate
		private CallBacks callbacks;
		// the program state
		private GameState state;
		// framerate displaying
		private FrameRate frameRate;
		
		// game menus
		private GameMenus menus;
		// user data
		private UserData userdata;
		/// <summary>
		/// Its state field also gates the start-up sequence in Update and the press-A prompt in
		/// Draw.
		/// </summary>
		private LoadSave loadsave;
		
		private UI ui;
		
		// objects in game
		private Objects objects;
		
		// for the water
		private Water water;
		/// <summary>
		/// Declared as Mesh but holds a Maximinus.Environment; DrawObjectsWater compares components
		/// against this reference to find the sky sphere and give it the background rotation.
		/// </summary>
		private Mesh skySphere;
		/// <summary>
		/// Built once in InitializeWater and never moved; its view and projection are copied into
		/// every Mesh component.
		/// </summary>
		private Camera cameraForWater;
		/// <summary>
		/// Last GameTime seen by Update, passed to Mesh.Draw during the reflection pass because
		/// that callback receives no time of its own.
		/// </summary>
		private GameTime gameTimeForWater;

		// the water is updated, but the rest is not initialized yet
		private bool PostInitDone;
		
		/// <summary>
		/// Created in the constructor so its six systems are registered as components before
		/// base.Initialize runs.
		/// </summary>
		private ParticleSystems particleSystems;
		
		/// <summary>
		/// Chooses how the sky sphere is rotated in the water reflection pass; all members are
		/// static, so the choice is global.
		/// </summary>
		public class BackgroundChoose
		{
			/// <summary>
			/// The numeric values matter: Clouds and Coral are used as one-based indices into
			/// matrixes, so a new value needs a matching matrix.
			/// </summary>
			public enum ID
			{				
				Alternate	= 0,
				Clouds		= 1,
				Coral		= 2
			}
			public static ID choice = ID.Clouds;
			/// <summary>
			/// Flipped by ChangeLevel; read only when choice is Alternate.
			/// </summary>
			private static bool alternate = false;
			
			/// <summary>
			/// Index 0 is a half turn about X, index 1 leaves the sphere as it is.
			/// </summary>
			public static Matrix[] matrixes = new Matrix[]
			{												
				Matrix.CreateRotationX( (float)Math.PI ),
				Matrix.Identity,
			};
			
			/// <summary>
			/// Worked cases: Clouds (1) gives matrixes[0], the half turn; Coral (2) gives
			/// matrixes[1], the identity; Alternate gives the half turn while alternate is false
			/// and the identity after each odd number of ChangeLevel calls.
			/// </summary>
			public static Matrix CurrentMatrix
			{				
				get
				{
					if(choice == ID.Alternate)
					{
						if(alternate)
							return matrixes[1];						
						return matrixes[0];
					}
					else
					{
						// Subtracting one maps Clouds and Coral onto indices 0 and 1; an enum
						// value above 2 would throw IndexOutOfRangeException.
						return matrixes[(int)choice -1];
					}
				}
			}
			
			public static void NewGameChoiceIs(ID newChoice)
			{
				choice = newChoice;
			}
			
			/// <summary>
			/// Toggles whatever the current choice is, so the parity carries over if the player
			/// later picks Alternate.
			/// </summary>
			public static void ChangeLevel()
			{
				alternate = !alternate;
			}
		}

		/// <summary>
		/// Each system is added to the game's components, so XNA updates and draws it itself, and a
		/// lower DrawOrder draws earlier.
		/// </summary>
		public class ParticleSystems
		{
			public static int numExplosionParticles = 40;
			public static int numExplosionSmokeParticles = 20;
			
			/// <summary>
			/// Both trails share this value, placing them between explosion smoke (200) and the
			/// explosion itself (400).
			/// </summary>
			private const int DrawOrderTailSmoke = 300;

			public ParticleSystem3D explosion;
			public ParticleSystem3D explosionSmoke;
			public ParticleSystem3D cloudsOutline;
			public ParticleSystem3D cloudsMenus;
			public ParticleSystem3D tailSmokePlane;
			public ParticleSystem3D tailSmokeMissile;
			
			/// <summary>
			/// Shared by all six systems through InitViewProj; these are screen-space matrices from
			/// Drawing2D, not the water camera.
			/// </summary>
			public Matrix viewMatParticles3D;
			public Matrix projMatParticles3D;
			
			/// <summary>
			/// Resulting draw order: both cloud systems at 50, explosion smoke 200, trails 300,
			/// explosion 400, so clouds come first and the explosion last within this group.
			/// </summary>
			public ParticleSystems(Game game)
			{
				explosion = new ExplosionParticleSystem3D(game, game.Content);
				game.Components.Add(explosion);
				explosion.DrawOrder = 400;
				
				explosionSmoke = new ExplosionSmokeParticleSystem3D(game, game.Content);
				game.Components.Add(explosionSmoke);
				explosionSmoke.DrawOrder = 200;
				
				tailSmokeMissile = new ProjectileTrailParticleSystem3D(game, game.Content,
				                                              		   TailInfo.Missile.colorStart,
				                                              		   TailInfo.Missile.colorEnd,
				                                              		   TailInfo.Missile.durationSec,
				                                              		   TailInfo.Missile.texture,
				                                              			TailInfo.Missile.size,
				                                              		   TailInfo.Missile.velocity,
				                                              		   TailInfo.Missile.additiveBlending);
				game.Components.Add(tailSmokeMissile);
				tailSmokeMissile.DrawOrder = DrawOrderTailSmoke;
				
				tailSmokePlane = new ProjectileTrailParticleSystem3D(game, game.Content,
				                                              		   TailInfo.Plane.colorStart,
				                                              		   TailInfo.Plane.colorEnd,
				                                              		   TailInfo.Plane.durationSec,
				                                              		   TailInfo.Plane.texture,
				                                              			TailInfo.Plane.size,
				                                              		   TailInfo.Plane.velocity,
				                                              		   TailInfo.Plane.additiveBlending);
				
				game.Components.Add(tailSmokePlane);
				tailSmokePlane.DrawOrder = DrawOrderTailSmoke;
				
				cloudsOutline = new CloudsParticleSystem3D(game, game.Content);
				game.Components.Add(cloudsOutline);
				cloudsOutline.DrawOrder = 50;
				
				// menu clouds						 				
				cloudsMenus = new CloudsParticleSystem3D(game, game.Content,
				                                              		   1.5f, 150, 150, 
				                                              		   new Color(Color.White, 100), 10);
				game.Components.Add(cloudsMenus);
				cloudsMenus.DrawOrder = 50;
			}
			
			/// <summary>
			/// Needs the screen size, so LoadContent calls it right after Drawing2D is created; the
			/// particles have no camera before that.
			/// </summary>
			public void InitViewProj(Vector2 screenSize)
			{
				viewMatParticles3D = Drawing2D.ViewMatrixFor3DObjects(screenSize);
				projMatParticles3D = Drawing2D.ProjMatrixFor3DObjects(screenSize);
			
				// set the camera
				explosion.SetCamera(viewMatParticles3D, projMatParticles3D);			
				explosionSmoke.SetCamera(viewMatParticles3D, projMatParticles3D);
				tailSmokeMissile.SetCamera(viewMatParticles3D, projMatParticles3D);
				tailSmokePlane.SetCamera(viewMatParticles3D, projMatParticles3D);
				cloudsOutline.SetCamera(viewMatParticles3D, projMatParticles3D);
				cloudsMenus.SetCamera(viewMatParticles3D, projMatParticles3D);				
			}
			
			/// <summary>
			/// Settings for one smoke trail; the ParticleSystems constructor reads colors,
			/// duration, texture, size, velocity and blending from the two static instances.
			/// </summary>
			public class TailInfo
			{
				public float particlesPerSecond;
				public string texture;
				public Color colorStart;
				public Color colorEnd;
				public float size;
				public float velocity;
				public float durationSec;
				public FlyingObject.TailType type;
				public bool additiveBlending;
				
				public TailInfo(float particlesPerSecond, string texture, Color colorStart, Color colorEnd,  float size, float velocity, float durationSec, FlyingObject.TailType type, bool additiveBlending)
				{
					this.particlesPerSecond = particlesPerSecond;
					this.texture = texture;
					this.colorStart = colorStart;
					this.colorEnd = colorEnd;
					this.size = size;					
					this.velocity = velocity;
					this.durationSec = durationSec;
					this.type = type;
					this.additiveBlending = additiveBlending;
				}
				
				/// <summary>
				/// Plane trail: 300 particles per second, gold fading to red, size 11, no velocity,
				/// one second lifetime, alpha rather than additive blending.
				/// </summary>
				public static TailInfo Plane = new TailInfo( 300.0f, "smoke-tail",																								// type
				                                                       		   new Color(Color.Gold, 255),	// colorStart
				                                                       		   Color.Red, // color end
				                                                       		   11.0f,	// size
				                                                       		   0.0f,		// velocity
				                                                       		   1.0f, FlyingObject.TailType.Smoke, false);
				
				/// <summary>
				/// Missile trail: half the plane's rate, constant white, larger size 15 with
				/// velocity 5, and a shorter 0.75 second lifetime.
				/// </summary>
				public static TailInfo Missile = new TailInfo( 150, "smoke-tail",						// type
				                                                       		   Color.White, // color start
				                                                       		   Color.White, // color end
				                                                       		   15,	// size
				                                                       		   5,		// velocity
				                                                       		   .75f, FlyingObject.TailType.Smoke, false);
			}
		}
		
		// constructor for the game
		public MissileEscape() : base(ID.MissileEscape)
		{		
			// waterObjectsUpdateCamera and DrawObjectsWater skip this component by type because it
			// is not drawable.
			Components.Add(new GamerServicesComponent(this));
			
			// Draw tests this for null before drawing the logo; Initialize replaces it.
			maximinus = null;
			
			graphics = new GraphicsDeviceManager(this);
			
			AspectRatio.InitializeDevice(graphics, 1280, 720, GameName);
			
			particleSystems = new ParticleSystems(this);
			
			Content.RootDirectory = "Content";
			
			// False makes XNA call Update and Draw once per frame with variable elapsed time
			// instead of a fixed step.
			IsFixedTimeStep = FixedTimeStep;
		}
		
		protected override void Initialize() {
			// Loaded before base.Initialize, which in XNA calls LoadContent, so the logo exists
			// from the first Draw.
			maximinus = Textures.LoadTex(Content, "textures/",											 
			                                           Textures.TexSize._512, "maximinus");
			
			// Must come before base.Initialize so the sky sphere, column and water it adds are
			// initialized and load their content with the other components.
			InitializeWater();
			
			base.Initialize();
		}
		
		private void InitializeWater()
		{
			// the camera to render to texture
			cameraForWater = new Camera();
			// The camera sits 160 units above the origin looking down at the water and stays there
			// for the whole game.
			cameraForWater.LookAt(new Vector3(0, 160, 0), Vector3.Zero);
			// Taken from the requested back buffer size; 1280 by 720 gives about 1.78.
			float aspect = (float)graphics.PreferredBackBufferWidth / graphics.PreferredBackBufferHeight;
			cameraForWater.SetLens(MathHelper.ToRadians(30.0f), aspect, 0.1f, 1000.0f);
			// BuildView must follow LookAt and SetLens so ViewProj and Position are current when
			// handed to the water below.
			cameraForWater.BuildView();
			
			// sky sphere
			skySphere = new Maximinus.Environment(this);
			skySphere.MeshAsset = "models/sphere";
			skySphere.Scale = 230;
			skySphere.EffectAsset = "effects/EnvironmentMap";
			skySphere.EnvironmentTextureAsset = "textures/common/skybox";				
			Components.Add(skySphere);								
			
			// column			
			Mesh column = new Mesh(this);
			column.MeshAsset = "models/BasicColumnScene";
			column.SpecularLighting = false;
			column.Position = new Vector3(0, 4, 0);
			column.Scale = 0.43f;
			Components.Add(column);
			
			// water
			WaterOptions waterOptions = new WaterOptions();
			// The grid is square: Height copies Width, 88 cells at 1.75 units spacing.
			waterOptions.Width = 88;
			waterOptions.Height = waterOptions.Width;
			waterOptions.CellSpacing = 1.75f;
			waterOptions.WaveMapAsset0 = "textures/common/wave0";
			waterOptions.WaveMapAsset1 = "textures/common/wave1";
			// The two wave maps scroll in mirrored X directions at the same Y speed and start at
			// different offsets, so their patterns do not line up.
			waterOptions.WaveMapVelocity0 = new Vector2(0.01f, 0.03f);
			waterOptions.WaveMapVelocity1 = new Vector2(-0.01f, 0.03f);
			waterOptions.WaveMapScale = 2.5f;
			waterOptions.WaterColor = (new Color(Color.White.ToVector3())).ToVector4();
			waterOptions.SunColor = new Vector4(1, 0.8f, 0.4f, 1.0f);
			waterOptions.SunDirection = new Vector3(-1, -1, 0);
			waterOptions.SunFactor = 1.5f;
			waterOptions.SunPower = 100 * 2.5f;
			waterOptions.WaveMapOffset0 = new Vector2(100, 100);
			waterOptions.WaveMapOffset1 = new Vector2(50, 200);
			
			water = new Water(this);
			water.Options = waterOptions;
			water.EffectAsset = "effects/Water";
			water.World = Matrix.CreateTranslation(Vector3.UnitY * 2.5f);			
			water.RenderObjects = DrawObjectsWater;
			
			Components.Add(water);
						
			// The camera never moves, so the water receives its view-projection only once.
			water.SetCamera(cameraForWater.ViewProj, cameraForWater.Position);
			
			// Runs after every mesh has been added, so the sky sphere and column get the same view
			// and projection as the water.
			waterObjectsUpdateCamera();
		}
		
		private void waterObjectsUpdateCamera()
		{
			foreach (IGameComponent iGameComponent in Components)
            {
                // Every component must derive from GameComponent, and every one other than
                // GamerServicesComponent must be a DrawableGameComponent, otherwise these casts
                // throw InvalidCastException.
                GameComponent gameComponent = (GameComponent)iGameComponent;

                // Is it the GamerServices component?
                if (gameComponent.GetType() !=
                    typeof(GamerServicesComponent))
                {
                    // Draw any normal DrawableGameComponents
                    DrawableGameComponent drawableGameComponent =
                        (DrawableGameComponent)gameComponent;
                    
                    if(drawableGameComponent is Mesh)
                    {
                    	((Mesh)drawableGameComponent).View = cameraForWater.View;                    	
                    	((Mesh)drawableGameComponent).Projection = cameraForWater.Projection;
                    }
                }
            }
		}
		
		/// <summary>
		/// Implements the callback for drawing the reflected meshes.
		/// </summary>
		private void DrawObjectsWater(Matrix reflMatrix)
		{
			// Each Mesh is drawn once with the reflection matrix appended to its world, then its
			// world is restored.
			foreach (IGameComponent iGameComponent in Components)
            {
                // Same cast rules as in waterObjectsUpdateCamera.
                GameComponent gameComponent = (GameComponent)iGameComponent;

                // Is it the GamerServices component?
                if (gameComponent.GetType() !=
                    typeof(GamerServicesComponent))
                {
                    // Draw any normal DrawableGameComponents
                    DrawableGameComponent drawableGameComponent =
                        (DrawableGameComponent)gameComponent;
                    
                    if(drawableGameComponent is Mesh)
                    {                    	
                    	Mesh mesh = (drawableGameComponent as Mesh);					
						// Saved so it can be put back after drawing; without the restore the
						// reflection would pile up into the mesh's world every frame and corrupt
						// the normal pass.
						Matrix meshWorld = mesh.World;
						
						// Only the sky sphere gets the background rotation, applied in its own
						// frame before the reflection, since XNA matrices compose left to right.
						if(mesh == skySphere)
							mesh.World = meshWorld * BackgroundChoose.CurrentMatrix;
						
						mesh.World *= reflMatrix;
						
						mesh.Draw(gameTimeForWater);
						
						mesh.World = meshWorld;
                    }
                }
            }
		}
		
		// loads assets for the game	
		protected override void LoadContent() {
		        
			// Order matters below: CallBacks before GameState, Drawing2D before InitViewProj uses
			// its screen size, objects before the UI and menus that take its play area and plane
			// texture, and callbacks.Initialize only once everything it receives exists.
			callbacks = new CallBacks();	
				
			// init game data
			state = new GameState(callbacks);
			
			// allocate new spritebatch object
			spriteBatch = new SpriteBatch(GraphicsDevice);
			draw2D = new Drawing2D(GraphicsDevice, Content, spriteBatch, Content.Load<SpriteFont>("fonts/font1"));									
			
			particleSystems.InitViewProj(draw2D.ScreenSize);
			
			objects = new Objects(draw2D, state, particleSystems);
			objects.LoadContent(Content);
			
			ui = new UI(particleSystems.cloudsMenus, draw2D, objects.GamePlayArea);
			ui.LoadContent(Content);
			
			menus = new GameMenus(draw2D, callbacks, objects.texPlane, particleSystems.cloudsMenus, 
			                      ui.textures.reallyQuit, ui.textures.credits1, ui.textures.credits2, ui.textures.credits3,
			                      ui.textures.chooseBG, ui.textures.gameNameSmall,
			                      ui.textures.pressYtobuy, ui.textures.onlyWithFullVersion, ui.textures.trialOthersLocked,
			                      Content.Load<Video>("video/Globe_Clicker"));
						
			input = new Input(callbacks);
			
			loadsave = new LoadSave(MissileEscape.GameName);
			userdata = new UserData(loadsave);
			
			// After this, Update and Draw query the callbacks (ShouldUpdateObjects,
			// VideoIsPlaying, Demo and so on).
			callbacks.Initialize(objects, state, menus, particleSystems, draw2D.Device, userdata);
			
			frameRate = new FrameRate(draw2D, false);
			
			Audio.LoadContent(Content);
			
			texQuitTrial = Textures.LoadTex(Content, "textures/",											 
			                                        Textures.TexSize._512, "quitTrial");
		}

		// content unloaded
		protected override void UnloadContent() {
		}
        
		/// <summary>
        /// Draw callback.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {        	
        	// while a video is playing, only the video frame is drawn
			if(callbacks.VideoIsPlaying && state.Current != GameState.State.QuitTrial)
			{				
				// The frame is centred at 1280x720; on a 1920x1080 viewport the rectangle starts
				// at (320, 180), and on a smaller one the offsets go negative and the edges are
				// cropped. The QuitTrial exception lets the quit screen draw even while a video is
				// flagged as playing.
				GraphicsDevice.Clear(Color.Black);
				
				spriteBatch.Begin();
				
				Texture2D tex = menus.VideoTex;
	
				Rectangle bounds = new Rectangle(graphics.GraphicsDevice.Viewport.Width/2 - 1280/2, 
	              		    	  			graphics.GraphicsDevice.Viewport.Height/2 - 720/2,
	              		    	  			1280, 720);
				
				spriteBatch.Draw(tex, bounds, null, Color.White, 0.0f, Vector2.Zero,
								 SpriteEffects.None, 0.1f);
				
				spriteBatch.End();
				
				// Returning here also skips the splash screen for this frame.
				return;
			}
                        		
			// render the game only after 5 seconds
			if(gameTime.TotalRealTime.TotalSeconds > 5)
			{
				// Sprite batches begun with SaveStateMode.None leave device states changed, so
				// depth states are set again before the components draw.
				PrepareForDrawing();
			
	            // Wave maps are refreshed before base.Draw draws the water.
	            water.UpdateWaterMaps(gameTime);
	            
	            // Draws every component, including the sky sphere, column, water and particle
	            // systems in their DrawOrder.
	            base.Draw(gameTime);
	            
	            objects.renderGamePlayArea(gameTime);					
				
				// render the 2D part of game
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);
				
				// Sprites in this batch are sorted by layer depth and drawn at End, so depth
				// arguments rather than call order decide overlap. The prompt and title show in
				// the menu except while the save data is in ReadingInLaunchTrial.
				if(state.Current == GameState.State.InMenu && loadsave.state != LoadSave.State.ReadingInLaunchTrial)
				{
					// Drives both the text select effect and the button scale, so they pulse
					// together.
					float showPress = MaximinusGame.PulsingRatioSmooth(1.0f);
					
					// The prompt is anchored at 42.5% across and 70% down; the button sits 150
					// pixels to its right, lowered by half the text height.
					draw2D.DrawStringWithSelectEffect(UI.strPressA,
			                                  new Vector2(draw2D.ScreenSize.X * 0.425f, draw2D.ScreenSize.Y * 0.7f),
			                                  new Color(Color.Black, 128), Color.White,
			                                  1.125f, showPress);
					
					// draw the button image
					draw2D.SpriteBatch.Draw(ui.textures.buttonA,
					                        new Vector2( (draw2D.ScreenSize.X * 0.425f) + 150, (draw2D.ScreenSize.Y * 0.7f)
					                                    + draw2D.Font.MeasureString(UI.strPressA).Y/2),
					                        null, Color.White, 0.0f, 
					                        UI.ButtonAOrigin, 1.0f + showPress*0.125f,
					                        SpriteEffects.None, 0.0f);
					
					draw2D.SpriteBatch.Draw(ui.textures.gameName, ui.textures.gameNameRect, Color.White);					
				}
				
				// The play area is also drawn at the end of a level when collision debugging is
				// on, and is skipped only on the quit screen entered straight from the menu.
				if(callbacks.ShouldRenderObjects || (objects.debugCollision && state.Current == GameState.State.EndLevel))
				{
					// do not render for the last moment
					if(state.Current != GameState.State.QuitTrial || state.Previous != GameState.State.InMenu)
					{						
						objects.render2D(gameTime);
					}
				}
				
				if(callbacks.Demo(gameTime))
				{
					objects.renderDemo(gameTime);
				}
				
				menus.render(gameTime);
				
				// DrawLevelStartTimer queues into this batch, so the call must stay between Begin
				// and End.
				if(state.Current == GameState.State.StartLevel)
					DrawLevelStartTimer(gameTime);
					
				// -1 for both tells DrawGameInfo there is no running timer; the timer is read only
				// while playing, after a failed level, or while paused from play.
				float ratio = -1;
				int seconds = -1;
				
				if(state.Current == GameState.State.Playing
				   || ( state.Current == GameState.State.EndLevel && !state.LevelSuccess )
				   || ( callbacks.IsPaused && state.Previous == GameState.State.Playing ) )
				{
					ratio = state.GameplayTimer.RemainingRatio(gameTime);
					seconds = (int)state.GameplayTimer.RemainingSeconds(gameTime);
				}
					
				ui.DrawGameInfo(objects.nbMissiles, ratio, seconds, state.Current, callbacks.IsPaused, state.LevelSuccess);
				
								
				if(state.Current == GameState.State.QuitTrial)
				{
					// 1 means the black-bar transition has finished.
					if(state.TransitionQuitTrial == 1)
					{
						// Sprites already queued in this deferred batch are drawn at End, so this
						// clear wipes the 3D scene but not them.
						GraphicsDevice.Clear(Color.Black);
						
						draw2D.SpriteBatch.Draw(ui.textures.quitTrial,
						                        new Rectangle(0, (int)(draw2D.ScreenSize.Y/2 - ui.textures.quitTrial.Height/2),
						                                      ui.textures.quitTrial.Width, ui.textures.quitTrial.Height),
						                        null, new Color(Color.White, state.TransitionQuitTrial_Texture),
						                        0.0f, Vector2.Zero, SpriteEffects.None,
						                        0.1f);
						
						// The buy prompt needs a known controller whose player may purchase; 334
						// and 587 are positions on a 720-line layout, moved down by half of any
						// extra screen height.
						if(input.PadIndexFound && Trial.UserCanPurchase(input.PlayerIndex))
						{
							draw2D.SpriteBatch.Draw(ui.textures.quitTrial_pressYtobuy,
							                        new Rectangle(334, (int)(587 + (draw2D.ScreenSize.Y - 720)/2),
							                                      ui.textures.quitTrial_pressYtobuy.Width, ui.textures.quitTrial_pressYtobuy.Height),
							                        Color.White);						
						}
					}
					else
					{
						// Four black bars close in from the edges: at a transition of 0.5
						// SmoothStep gives 0.5, so on 1280x720 the top and bottom bars are 180
						// pixels tall and the side bars 320 wide; at 1 they meet in the middle.
						float transitionValue = MathHelper.SmoothStep(0, 1, state.TransitionQuitTrial);
						
						int screenX = (int)draw2D.ScreenSize.X;
						int screenY = (int)draw2D.ScreenSize.Y;
						
						Rectangle rectTop = new Rectangle(0, 0, screenX, (int)(screenY * transitionValue * 0.5f));
						
						Rectangle rectBottom = rectTop;
						// Same height as the top bar, moved to the bottom edge; the right bar is
						// built the same way.
						rectBottom.Y = screenY - rectBottom.Height;
						
						Rectangle rectLeft = new Rectangle(0, 0, (int)(screenX * transitionValue * 0.5f), screenY);
						
						Rectangle rectRight = rectLeft;
						rectRight.X = screenX - rectRight.Width;
						
						draw2D.SpriteBatch.Draw(draw2D.BlankTex, rectTop, null, Color.Black, 0.0f, Vector2.Zero, 
				                  				SpriteEffects.None, 0.0f);
						
						draw2D.SpriteBatch.Draw(draw2D.BlankTex, rectBottom, null, Color.Black, 0.0f, Vector2.Zero, 
				                  				SpriteEffects.None, 0.0f);
						
						draw2D.SpriteBatch.Draw(draw2D.BlankTex, rectLeft, null, Color.Black, 0.0f, Vector2.Zero, 
				                  				SpriteEffects.None, 0.0f);
						
						draw2D.SpriteBatch.Draw(draw2D.BlankTex, rectRight, null, Color.Black, 0.0f, Vector2.Zero, 
				                  				SpriteEffects.None, 0.0f);
					}
				}
					
				spriteBatch.End();
			}
			
			// render the splash screen			
			if(gameTime.TotalRealTime.TotalSeconds < (splashScreenDurationSec+1.0f))
			{
				// Drawn after the game, so it covers it; game rendering already starts at five
				// seconds behind the full-screen black rectangle.
				spriteBatch.Begin();
					
				// Stays 1; the splash leaves by sliding, not fading.
				float alpha = 1;
				float movement = 0;
				if(gameTime.TotalRealTime.TotalSeconds > splashScreenDurationSec)
				{
					// Between six and seven seconds the splash slides right: at 6.5 s on a 1280
					// wide screen, SmoothStep(0, 1280, 0.5) gives 640 pixels.
					movement = MathHelper.SmoothStep(0, draw2D.ScreenSize.X, ((float)gameTime.TotalRealTime.TotalSeconds - splashScreenDurationSec)/splashScreenTransitionSec);
				}				
				
				// The black backdrop and the logo share the same offset so they leave together.
				draw2D.SpriteBatch.Draw(draw2D.BlankTex, new Rectangle((int)movement, 0, 
				                                                       (int)draw2D.ScreenSize.X, (int)draw2D.ScreenSize.Y), 
				                        new Color(Color.Black, alpha));		                         
			
				
				if(maximinus != null)
				{
					spriteBatch.Draw(maximinus, 
				                  			new Rectangle((int)(draw2D.ScreenSize.X/2 
				              		    	          - maximinus.Width/2) + (int)movement,
				              		    	          (int)(draw2D.ScreenSize.Y/2
				      		    	                      - maximinus.Height/2), 
				              		    	          maximinus.Width, maximinus.Height), 
				              		    	          								 new Color(Color.White, alpha));
				}			
					
				spriteBatch.End();
			}			
        }			
		
		private void PrepareForDrawing()
		{
            // Reset these states for 3D drawing.
            draw2D.Device.RenderState.DepthBufferEnable = true;
            // With Always, every pixel passes the depth test, so later draws cover earlier ones
            // whatever their depth.
            draw2D.Device.RenderState.DepthBufferFunction = CompareFunction.Always;
		}


		/// <summary>
		/// Shows the digit for the current second, shrinking and fading as that second runs out.
		/// </summary>
		private void DrawLevelStartTimer(GameTime gameTime)
		{
			double remaining = state.CurrentTimer.RemainingSeconds(gameTime);			
			// Example: 2.3 seconds remaining gives value 3 and ratio 0.3, so digit 3 is drawn at
			// 30% of the texture width with 30% alpha; at exactly 2.0 it has vanished, and just
			// below 2.0 digit 2 appears at almost full size.
			int value = (int)(remaining + 1);			
			float ratio = (float)(remaining - (int)remaining);
			
			// The width is used for both sides, so the digit is drawn in a centred square.
			Rectangle rect = new Rectangle(0, 0, (int)(ui.textures.countDownNumbers.Width * ratio), (int)(ui.textures.countDownNumbers.Width * ratio));
			
			rect.X = (int)draw2D.ScreenSize.X/2 - rect.Width/2;
			rect.Y = (int)draw2D.ScreenSize.Y/2 - rect.Height/2;
			
			draw2D.SpriteBatch.Draw(ui.textures.countDownNumbers, rect, ui.SourceRectangleCountdownNumbers(value), 
			                        new Color(Color.White, ratio),
			                        0.0f, Vector2.Zero,
			                        SpriteEffects.None, 0.0f);
		}
		
		protected override void Update(GameTime gameTime)
		{
			// Set before base.Update so the water component keeps updating every frame.
			water.Enabled = true;
			
			// first common update
			base.Update(gameTime);
			
			
			// Post-init runs on the first frame whose CurrentFrame leaves remainder 2 when divided
			// by 3, and the method also returns on that frame, so game logic starts on the next
			// Update.
			if(PostInitDone == false)
			{
				// init objects everywhere				
				if(MaximinusGame.CurrentFrame % 3 == 2)
				{
					// init some objects
					objects.PostInit(gameTime); 
					PostInitDone = true;
				}
				
				return;
			}
			
			// Stored for DrawObjectsWater; until this line first runs the field is null.
			gameTimeForWater = gameTime;
			
			// An exit request shows the confirmation and, outside the menu, also switches to the
			// menu; clearing the flag handles each request once, and the rest of this frame is
			// skipped.
			if(state.Exit)
			{
				bool InMenu = state.Current == GameState.State.InMenu;
				
				menus.ExitConfirm(InMenu);
				
				if(!InMenu)				
					callbacks.State.Change(gameTime, GameState.State.InMenu);
				
				state.Exit = false;
				
				return;
			}
			
			if(state.ReallyQuit == true)
			{
				// There is no return after Exit, so the rest of this Update still runs this time.
				Exit();
				BackgroundLaunch.KillAll();
			}
			
			if(state.ReallyQuitWithTrial == true)
			{
						// Cleared before the state change so the quit screen is entered only once.
						state.ReallyQuitWithTrial = false;
						state.Change(gameTime, GameState.State.QuitTrial);						
			}
			
			input.Update(gameTime);
			
			// The last argument is true while a video plays or once the quit screen has finished
			// its transition.
			Audio.UpdateEngine(gameTime, callbacks.ShouldPlayEngineSound, objects.plane.TurnRatioForEngine, callbacks.VideoIsPlaying || ( state.Current == GameState.State.QuitTrial && !state.TransitionningToQuitTrial) );
			
			// Without a detected pad this block is skipped and the state machine below updates as
			// usual.
			if(input.PadIndexFound)
			{
				// the pad using is detected
				bool canBreak = false;
				
				// Walks the save-data start-up: the pad first picks the storage device, device
				// set-up is waited out, then background loading starts and the state moves to
				// ReadingInLaunchTrial, the only state that lets the rest of Update run; any other
				// state also returns.
				switch(loadsave.state)
				{
				case LoadSave.State.FirstLoading:
					// Besides choosing the device for this player, the case plays the menu sound
					// and tells the menus which controller to follow.
					loadsave.ChooseDevice(input.PlayerIndex);
					
					canBreak = false;
					
					// ensuring this one is played
					Audio.PlaySFX(Audio.SFXID.Menu);
					
					// menus update their controller index
					menus.NotifyPlayerIndex(input.PlayerIndex);
						
					break;
					
				case LoadSave.State.InitializingDevice:
					canBreak = false;
					
					break;
					
				case LoadSave.State.InitializingDeviceFinished_PrepareLoading:				
					BackgroundLaunch.Load(callbacks);
					
					// Set here so the next frame falls into the ReadingInLaunchTrial case and
					// proceeds.
					loadsave.state = LoadSave.State.ReadingInLaunchTrial;
				
					canBreak = false;
				
					break;
					
				case LoadSave.State.ReadingInLaunchTrial:
					canBreak = true;
					break;
				}
				
				if(!canBreak)
				{					
					return;
				}								
			}
			
			// pad ok, update the state machine
			state.Update(gameTime);
			
			// and objects
			if(callbacks.ShouldUpdateObjects)
				objects.Update(gameTime);
			
			if(callbacks.Demo(gameTime))
			{
				// start demo				
				objects.UpdateDemo(gameTime, state.Current == GameState.State.InMenu ? Rectangle.Empty : menus.CurrentOverlay);
				
				if(state.Current == GameState.State.Init)
					state.demoStartedInStateInit = true;
			}			
			
            // Menus are frozen on the quit screen.
            if(state.Current != GameState.State.QuitTrial)
			{
				menus.Update(gameTime);
			}
		}
	}
}
