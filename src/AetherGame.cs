/*
 * The game's root object owns the graphics device manager, the audio banks, the input snapshots
 * and a stack of game states, and runs the XNA loop by handing each Update and Draw to the state
 * on top of that stack. LoadContent builds a set of off-screen render targets sized from a fixed
 * small viewport, registers models and textures under string keys, loads the shaders and
 * precomputes shader data. Game states drive rendering through the public post-processing methods,
 * which run one HDR effect technique through a sprite batch from one render target into another.
 * State changes asked for during a frame wait until the current state's Update has returned: pops
 * are applied first, then at most one push.
 */
namespace Aether
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.GamerServices;
    using Aether.GameStates;
    using Aether.Renderables;
    using GCLanvonorLib;

    /// <summary>
    /// Only one instance is expected at a time: the constructor stores it in the static
    /// GameHandle.Game and Util.Game, and the texture registry and content manager fields are
    /// static.
    /// </summary>
    public class AetherGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The stored value is 1/60, about 0.0167, the length of one frame at 60 frames per second,
        /// not a count of frames.
        /// </summary>
        public double _frames_per_second = 1.0 / 60;
        GraphicsDeviceManager _graphics;
        private static ContentManager _content;
        private TextManager _textManager;
        private AudioEngine _audioEngine;
        private WaveBank _waveBank;
        private SoundBank _soundBank;
        /// <summary>
        /// The top of the stack is the running state; before Initialize pushes the splash state the
        /// stack is empty and the GameState getter throws InvalidOperationException from Peek.
        /// </summary>
        Stack<GameState> _gameStateStack = new Stack<GameState>();
        /// <summary>
        /// Holds one pending state; setting GameState twice before the end of an Update keeps only
        /// the second value.
        /// </summary>
        GameState _nextGameState;
        /// <summary>
        /// A fixed seed of 0 makes every run produce the same random sequence.
        /// </summary>
        System.Random _randomNumberGenerator = new System.Random(0);
        /// <summary>
        /// Counts pops requested this frame; each EndCurrentGameState call adds one and Update pops
        /// that many before pushing any pending state.
        /// </summary>
        int _endCurrentState = 0;
        /// <summary>
        /// Previous and current snapshots are shifted once per Update, so comparing them tells a
        /// key pressed this frame from one held down.
        /// </summary>
        public KeyboardState _prevKeyboardState;
        public KeyboardState _keyboardState = new KeyboardState();
        public GamePadState _controllerState;
        public GamePadState _prevControllerState;
        public MusicManager _musicMgr = new MusicManager();
        public bool g_showBounds;
        
        #region swap props and globals
        /// <summary>
        /// The setter does not replace the running state at once: reading GameState right after
        /// setting it still returns the old state until the end of the next Update.
        /// </summary>
        public GameState GameState 
        {
            get { return _gameStateStack.Peek(); }
            set { _nextGameState = value; }
        }

        public GraphicsDeviceManager Graphics
        {
            get { return _graphics; }
        }

        public MusicManager Music
        {
            get { return _musicMgr; }
            set { _musicMgr = value; }
        }

        public TextManager TextManager
        {
            get { return _textManager; }
        }

        public Random Random
        {
            get { return _randomNumberGenerator; }
        }

        public SoundBank SoundBank
        {
            get { return _soundBank; }
        }
        
        /// <summary>
        /// The GameTime passed to the most recent Update; null until the first Update runs.
        /// </summary>
        public GameTime GameTime
        {
            get { return _gameTime; }
        }

        #endregion

        /// <summary>
        /// Audio is loaded straight from file paths through the XACT classes rather than through
        /// the content pipeline.
        /// </summary>
        public AetherGame()
        {
            _graphics = new GraphicsDeviceManager(this);
            _content = new ContentManager(Services);

            _audioEngine = new AudioEngine("Content\\Audio\\GameSound.xgs");
            _waveBank = new WaveBank(_audioEngine, "Content\\Audio\\Wave Bank.xwb");
            _soundBank = new SoundBank(_audioEngine, "Content\\Audio\\Sound Bank.xsb");

            GameHandle.Game = this;
            Util.Game = this;
            // Set before the device exists, so the device manager creates the device in
            // full-screen mode.
            Graphics.IsFullScreen = true;
        }

        /// <summary>
        /// Deferred: the running state keeps updating for the rest of this frame, and calling this
        /// twice in one frame pops two states.
        /// </summary>
        public void EndCurrentGameState()
        {
            _endCurrentState++;
        }

        /// <summary>
        /// base.Initialize runs LoadContent in XNA, so the render targets and effects exist before
        /// the splash state's OnStart; that OnStart runs before _textManager is created, so it
        /// cannot use TextManager.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            _gameStateStack.Push(new SplashScreenState(this));
            _gameStateStack.Peek().OnStart();
            _textManager = new TextManager(this);
            // Taking first snapshots here means the first Update's previous state holds real input
            // rather than a default.
            _controllerState = GamePad.GetState(PlayerIndex.One);
            _keyboardState = Keyboard.GetState();
            LightPos = new Vector3(11700.0f, 76000.0f, 96000.0f);
        }

        private static Texture2DManager _texture2DMgr = new Texture2DManager();

        public Vector3 LightPos;
        GameTime _gameTime;

        /// <summary>
        /// Order matters: viewports are set before the render targets that take their size from
        /// _miniViewport, and effects are loaded before the two steps that read CustomEffect and
        /// _HDREffect.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();
            _d3dDevice = Graphics.GraphicsDevice;
            _spriteBatch = new SpriteBatch(_d3dDevice);

            SetViewportValues();
            CreateAndInitRenderTargets();
            LoadModels();
            LoadTextures();
            LoadEffects();
            SetCustomEffectParamUsage();
            SetGaussianWeights();
        }

        private void SetViewportValues()
        {
            PresentationParameters presentParams = _graphics.GraphicsDevice.PresentationParameters;

	        //set the miniresolution sizes
            _miniViewport.Width = 530;
            // The full-size render targets take this size, and the quarter-size ones take 530/4 =
            // 132 by 560/4 = 140 after integer division.
            _miniViewport.Height = 560;
            _miniViewport.X = 30;
            _miniViewport.Y = 20;
            _miniViewport.MaxDepth = 1;

	        //set the normresolution sizes
            _normViewport.Width = presentParams.BackBufferWidth;
            _normViewport.Height = presentParams.BackBufferHeight;
            // A depth range of 0 to 0 would make Viewport.Unproject divide by zero.
            _normViewport.MaxDepth = 1;
        }

        /// <summary>
        /// Creates every post-processing target sized from _miniViewport, except the luminance
        /// chain, which has fixed sizes, then clears the targets that are read before they are
        /// written.
        /// </summary>
        private void CreateAndInitRenderTargets()
        {	
	        //create the render targets and initialize with a clear
	        PresentationParameters presentParams = _graphics.GraphicsDevice.PresentationParameters;
	        _finalScene = new RenderTarget2D(_graphics.GraphicsDevice,
                _miniViewport.Width, _miniViewport.Height,
                1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);

	        _defaultTarget = new RenderTarget2D(_graphics.GraphicsDevice,
		        _miniViewport.Width, _miniViewport.Height,
                1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);

	        _bulletTarget = new RenderTarget2D(_graphics.GraphicsDevice,
		        _miniViewport.Width,_miniViewport.Height,
		        1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);

	        _scaledScene = new RenderTarget2D(_graphics.GraphicsDevice,
                _miniViewport.Width / 4, _miniViewport.Height / 4,
                1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);

            _trailTarget = new RenderTarget2D(_graphics.GraphicsDevice,
                _miniViewport.Width, _miniViewport.Height,
                1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);

	        _bloomTarget = new RenderTarget2D(_graphics.GraphicsDevice,
		        _miniViewport.Width / 4, _miniViewport.Height / 4,
                1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);

	        _backgroundTarget = new RenderTarget2D(_graphics.GraphicsDevice,
		        _miniViewport.Width, _miniViewport.Height,
                1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);

            _backgroundTarget2 = new RenderTarget2D(_graphics.GraphicsDevice,
                _miniViewport.Width, _miniViewport.Height,
                1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);

	        //Create the DoubleRenderTarget
	        if(_motionBlurDRT != null)
                        _motionBlurDRT.Dispose();
	        // Disposing the old double target first lets this run again without leaking the
	        // earlier pair.
	        _motionBlurDRT = new DoubleRenderTarget2D(_d3dDevice,
	        _miniViewport.Width, _miniViewport.Height, presentParams.BackBufferFormat);


	        //create rendertargets for luminance scaling
	        _luminanceTargets[0] = new RenderTarget2D(_d3dDevice, 256, 256,
                1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);
	        // The luminance chain shrinks 256, 64, 4, then 1; the two 1x1 targets take turns as
	        // the previous and current average.
	        _luminanceTargets[1] = new RenderTarget2D(_d3dDevice, 64, 64,
		        1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);
	        _luminanceTargets[2] = new RenderTarget2D(_d3dDevice, 4, 4,
		        1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);
	        _luminanceTargets[3] = new RenderTarget2D(_d3dDevice, 1, 1,
		        1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);
	        _luminanceTargets[4] = new RenderTarget2D(_d3dDevice, 1, 1,
                1, presentParams.BackBufferFormat, presentParams.MultiSampleType, presentParams.MultiSampleQuality);
	        // These two names alias array slots 3 and 4; DownSample swaps them each frame, so
	        // either may hold the latest value.
	        _prevLumTarget = _luminanceTargets[3];
	        _curLumTarget = _luminanceTargets[4];	
			
	        //clear every target and set your render target to null
	        _motionBlurDRT.FlipBuffers();
	        // Flipping and clearing twice makes both buffers of the double target start black, so
	        // the history texture MotionBlurPP feeds back as g_motTex is black whichever buffer it
	        // is.
	        ClearRenderTarget(_motionBlurDRT.RenderTarget, Color.Black);
	        _motionBlurDRT.FlipBuffers();
	        ClearRenderTarget(_motionBlurDRT.RenderTarget, Color.Black);
	        ClearRenderTarget(_brightPass, Color.Black);
	        ClearRenderTarget(_trailTarget, Color.Black);
	        ClearRenderTarget(_prevLumTarget, Color.Black);
	        ClearRenderTarget(_curLumTarget, Color.Black);
	        // Binding null to slot 0 sends later drawing back to the back buffer.
	        _d3dDevice.SetRenderTarget(0, null);
        }

        public bool MotionBlurEnabled
        {
            get { return _motionBlurEnabled; }
	        // Setting the current value does nothing; turning blur off clears both buffers, so
	        // turning it on again starts from black instead of blending frames from before.
	        set
            {
                if (_motionBlurEnabled == value)
                    return;

		        _motionBlurEnabled = value;

		        if (!_motionBlurEnabled)
                {
			        ClearRenderTarget(_motionBlurDRT.RenderTarget, Color.Black);
			        _motionBlurDRT.FlipBuffers();
			        ClearRenderTarget(_motionBlurDRT.RenderTarget, Color.Black);
		        }
	        }
        }

        /// <summary>
        /// Models are registered under string keys; any lookup elsewhere must use these exact
        /// names.
        /// </summary>
        private void LoadModels()
        {
            StaticModel.AddModel("player", Content.Load<CustomModel>("Content\\Models\\witch"));
            StaticModel.AddModel("redSphere", Content.Load<CustomModel>("Content\\Models\\sphere"));
	        StaticModel.AddModel("yellowBullet", Content.Load<CustomModel>("Content\\Models\\pea_proj"));
	        StaticModel.AddModel("redBullet", Content.Load<CustomModel>("Content\\Models\\mgun_proj"));
	        StaticModel.AddModel("greenBullet", Content.Load<CustomModel>("Content\\Models\\newbulletbfgthing"));
	        StaticModel.AddModel("spermBullet", Content.Load<CustomModel>("Content\\Models\\bfg_proj"));
	        StaticModel.AddModel("boss1", Content.Load<CustomModel>("Content\\Models\\p1_saucer"));
            StaticModel.AddModel("skyBox", Content.Load<CustomModel>("Content\\Models\\skybox"));
            StaticModel.AddModel("terrain", Content.Load<CustomModel>("Content\\Models\\terrain"));
            StaticModel.AddModel("terrainCyl", Content.Load<CustomModel>("Content\\Models\\terrainCyl"));
	        StaticModel.AddModel("frogKing", Content.Load<CustomModel>("Content\\Models\\frog_king"));
	        StaticModel.AddModel("magicCircle", Content.Load<CustomModel>("Content\\Models\\magic_circle"));
        }

        /// <summary>
        /// The registry is static, so the static GetTexture finds these textures under the same
        /// keys once LoadTextures has run.
        /// </summary>
        private void LoadTextures()
        {
            _texture2DMgr.AddTexture("credits", Content.Load<Texture2D>("Content\\Textures\\credits"));
	        _texture2DMgr.AddTexture("dpLogo", Content.Load<Texture2D>("Content\\Textures\\dplogo"));
	        _texture2DMgr.AddTexture("debug", Content.Load<Texture2D>("Content\\Textures\\Debug"));
	        _texture2DMgr.AddTexture("dot", Content.Load<Texture2D>("Content\\Textures\\dot"));
	        _texture2DMgr.AddTexture("glow", Content.Load<Texture2D>("Content\\Textures\\Glow"));
	        _texture2DMgr.AddTexture("anwnn", Content.Load<Texture2D>("Content\\Textures\\anwnn"));
	        _texture2DMgr.AddTexture("lifebar", Content.Load<Texture2D>("Content\\Textures\\lifebar"));
	        _texture2DMgr.AddTexture("win", Content.Load<Texture2D>("Content\\Textures\\win"));
	        _texture2DMgr.AddTexture("fail", Content.Load<Texture2D>("Content\\Textures\\fail"));
	        _texture2DMgr.AddTexture("pause", Content.Load<Texture2D>("Content\\Textures\\pause"));
	        _texture2DMgr.AddTexture("lifebar_animation", Content.Load<Texture2D>("Content\\Textures\\lifebar_animation"));
	        _texture2DMgr.AddTexture("cloud_sheet", Content.Load<Texture2D>("Content\\Textures\\cloud_sheet"));
	        _texture2DMgr.AddTexture("whitesquare", Content.Load<Texture2D>("Content\\Textures\\whitesquare"));
	        _texture2DMgr.AddTexture("backHUD", Content.Load<Texture2D>("Content\\Textures\\backHUD"));
	        _texture2DMgr.AddTexture("blackPixel", Content.Load<Texture2D>("Content\\Textures\\blackPixel"));
	        _texture2DMgr.AddTexture("menuQuick", Content.Load<Texture2D>("Content\\Textures\\menu_quick"));
	        _texture2DMgr.AddTexture("menuNormal", Content.Load<Texture2D>("Content\\Textures\\menu_normal"));
	        _texture2DMgr.AddTexture("menuMarathon", Content.Load<Texture2D>("Content\\Textures\\menu_marathon"));
	        _texture2DMgr.AddTexture("menuConcept", Content.Load<Texture2D>("Content\\Textures\\menu_concept"));
	        _texture2DMgr.AddTexture("menuExit", Content.Load<Texture2D>("Content\\Textures\\menu_exit"));
	        _texture2DMgr.AddTexture("sky_animated", Content.Load<Texture2D>("Content\\Textures\\sky_combined_small"));
	        _texture2DMgr.AddTexture("witchportraitsheet", Content.Load<Texture2D>("Content\\Textures\\witchportraitsheet"));
        }

        private void LoadEffects()
        {
            _billboardEffect = Content.Load<Effect>("Content\\Shaders\\Billboard");
	        _HDREffect = Content.Load<Effect>("Content\\Shaders\\HDRLighting");
	        CustomEffect = Content.Load<Effect>("Content\\Shaders\\CustomEffect");
        }

        /// <summary>
        /// Builds a bitmask per technique of the ParameterUsages flags whose same-named effect
        /// parameter the technique uses; for example a technique using the parameters named after
        /// two members A and B gets A | B.
        /// </summary>
        private void SetCustomEffectParamUsage()
        {
            foreach (EffectTechnique technique in CustomEffect.Techniques)
                        {
                            // Zero means no flags, the value a technique keeps when it uses none
                            // of the listed parameters.
                            ParameterUsages usage = 0;

                            foreach (var field in typeof(ParameterUsages).GetFields())
                            {
                                // Each enum member is a literal static field, while the enum's
                                // hidden value__ instance field is not, so this test keeps only
                                // the members.
                                if (field.IsLiteral)
                                {
                                    EffectParameter param = CustomEffect.Parameters[field.Name];

                                    if (technique.IsParameterUsed(param))
                                        usage |= (ParameterUsages)field.GetValue(null);
                                }
                            }
                            ParamUsages[technique] = usage;
                        }
            }

        public static Texture2D GetTexture(string texture)
        {
            return _texture2DMgr.GetTexture(texture);
        }

        /// <summary>
        /// Leaves the target bound to slot 0; callers that need the back buffer afterwards must
        /// bind null themselves.
        /// </summary>
        private void ClearRenderTarget(RenderTarget2D target, Color color)
        {
            _d3dDevice.SetRenderTarget(0, target);
	        _d3dDevice.Clear(color);
        }

        /// <summary>
        /// The normal probability density at x with mean 0; its leading factor is the same for
        /// every sample, so it cancels when the weights are normalized.
        /// </summary>
        private static float ComputeGaussianValue(float x, float stdDeviation)
        {
            return (float)((1.0 / Math.Sqrt(2.0 * Math.PI * stdDeviation * stdDeviation))
                    * Math.Exp(-(x * x) / (2.0 * stdDeviation * stdDeviation)));
        }

        /// <summary>
        /// Spreads the samples evenly over x from -1 to 1, weights them by the Gaussian, then
        /// scales them to sum to 1; an empty array is left unchanged, and a one-element array gives
        /// 0/0, NaN in float arithmetic.
        /// </summary>
        public static void ComputeGaussianWeights(float stdDeviation, float[] weights)
        {
            int numOfWeights = weights.Length;

            for (int i = 0; i < numOfWeights; i++)
            {
                // For 16 weights, i = 0 gives -15/15 = -1, i = 8 gives 1/15 and i = 15 gives 1.
                float x = (2.0f * i - (numOfWeights - 1)) / (numOfWeights - 1);
                weights[i] = ComputeGaussianValue(x, stdDeviation);
            }

            float sum = 0.0f;
            foreach (var weight in weights) 
            {
                sum += weight;
            }

            for (int i = 0; i < numOfWeights; i++)
            {
                // After this step the weights sum to 1, so the blur keeps overall brightness.
                weights[i] /= sum;
            }
        }

        private void SetGaussianWeights()
        {
            float[] weights = new float[16];
            // 16 weights, the same count as the 16 offsets BloomScene writes for each pass.
            ComputeGaussianWeights(0.5f, weights);
            _HDREffect.Parameters["g_gaussianWeights"].SetValue(weights);
        }

        private SpriteBatch _spriteBatch;
        public Effect CustomEffect;
        public Effect _HDREffect;

        /// <summary>
        /// _miniViewport has the fixed size the render targets use; _normViewport follows the back
        /// buffer size.
        /// </summary>
        public Viewport _miniViewport = new Viewport();
        public Viewport _normViewport = new Viewport();
        public RenderTarget2D _defaultTarget;
        public RenderTarget2D _brightPass;
        public RenderTarget2D _bloomTarget;
        public RenderTarget2D[] _luminanceTargets = new RenderTarget2D[5];
        /// <summary>
        /// Ping-pong pair of 1x1 targets: one holds last frame's luminance and the other receives
        /// this frame's.
        /// </summary>
        public RenderTarget2D _prevLumTarget;
        public RenderTarget2D _curLumTarget;
        public RenderTarget2D _scaledScene;
        public RenderTarget2D _trailTarget;
        public RenderTarget2D _bulletTarget;
        public RenderTarget2D _backgroundTarget;
        public RenderTarget2D _backgroundTarget2;
        // highest resolution scene - shown to player
        public RenderTarget2D _finalScene;
        public DoubleRenderTarget2D _motionBlurDRT;

        GraphicsDevice _d3dDevice;

        /// <summary>
        /// Scratch array shared by every pass: 4x4 sampling fills all 16 slots, 3x3 fills the first
        /// 9 and leaves the rest from the previous fill, and it holds at most a 4x4 kernel.
        /// </summary>
        Vector2[] _sampleOffsets = new Vector2[16];
        /// <summary>
        /// Shared destination rectangle; X and Y stay 0 and RenderPPSpriteBatch resets width and
        /// height before each draw.
        /// </summary>
        Rectangle _rect = new Rectangle(0, 0, 0, 0);

        public int _gameDifficulty = 1;

        /// <summary>
        /// Filled once by SetCustomEffectParamUsage during LoadContent, keyed by CustomEffect's
        /// techniques.
        /// </summary>
        public Dictionary<EffectTechnique, ParameterUsages> ParamUsages = new Dictionary<EffectTechnique, ParameterUsages>();

        public Effect _billboardEffect;

        /// <summary>
        /// BloomPP needs both flags because it blurs the _scaledScene that ScaleScenePP writes.
        /// </summary>
        public bool BloomEnabled = true;
        public bool ScaleSceneEnabled = true;

        private bool _motionBlurEnabled = true;

        /// <summary>
        /// Returns the current viewport's position and size as a rectangle.
        /// </summary>
        protected Rectangle GetTitleSafeArea(float percent)
        {
            Viewport viewport = _graphics.GraphicsDevice.Viewport;
            return new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);
        }

        protected override void BeginRun()
        {
            base.BeginRun();
        }

        /// <summary>
        /// Order per frame: quit check, input snapshot shift, mute toggle, components, text, the
        /// running state, audio, then the deferred pops and push.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            _gameTime = gameTime;
            // Read straight from the pad rather than from the snapshots, so holding Back exits on
            // any frame.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Exit();

            // The shift must come before the state's Update so every edge check in this frame
            // compares the same pair of snapshots.
            _prevKeyboardState = _keyboardState;
            _keyboardState = Keyboard.GetState();
            _prevControllerState = _controllerState;
            _controllerState = GamePad.GetState(PlayerIndex.One);

            if (Util.IsTriggered(Keys.F3) || Util.IsTriggered(Buttons.RightShoulder))
                _musicMgr.ToggleMute();
            
            base.Update(gameTime);
            this.TextManager.Update();
            GameState.Update();
            _audioEngine.Update();

            #region Remove & Add GameStates If Necessary
			
            // Pops run before the push, so a state that ends itself and sets GameState in one
            // frame is replaced: [Splash] with one pop and Menu pending becomes [Menu]; more pops
            // than states makes Peek throw.
            while (_endCurrentState > 0)
            {
                _endCurrentState--;
                PopGameState();
            }

            if (_nextGameState != null)
            {
                _gameStateStack.Push(_nextGameState);
                // OnStart runs only after the push, so the new state is already on top when it
                // starts.
                _gameStateStack.Peek().OnStart();
                _nextGameState = null;
            }
            #endregion
        }

        protected override void Draw(GameTime gameTime)
        {
            // The running state does all scene drawing, choosing which post-processing steps to
            // call.
            GameState.Draw();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Binds the target, clears it to black and draws the running state's default bucket; the
        /// target stays bound afterwards.
        /// </summary>
        private void RenderModelsToTarget(RenderTarget2D target)
        {
            _d3dDevice.SetRenderTarget(0, target);
	        _graphics.GraphicsDevice.Clear(Color.Black);
            GameState.DefaultBucket.DrawModels();
        }

        private void RenderBulletsToTarget(RenderTarget2D target)
        {
            _d3dDevice.SetRenderTarget(0, target);
	        _graphics.GraphicsDevice.Clear(Color.Black);
            GameState.EnemyBulletBucket.DrawModels();
        }

        /// <summary>
        /// Shrinks the scene to a single adapted luminance value: 4x4 downscale into _scaledScene,
        /// copy to 256x256, two 3x3 passes to 64x64 then 4x4, then LerpLuminance blends that with
        /// last frame's 1x1 result.
        /// </summary>
        private void DownSample()
        {
            _d3dDevice.SetRenderTarget(0, _scaledScene);
	
	        _HDREffect.CurrentTechnique = _HDREffect.Techniques["ScaleScene4x4"];
	        _HDREffect.Parameters["g_texture"].SetValue(_defaultTarget.GetTexture());
	        PrepareSampleOffsets(4, _defaultTarget.Width, _defaultTarget.Height);
	        _rect.Width = _scaledScene.Width;
	        _rect.Height = _scaledScene.Height;
	        RenderPPSpriteBatch(_scaledScene, _defaultTarget);
	
	        //Get the luminance
	        _d3dDevice.SetRenderTarget(0, _luminanceTargets[0]);
		
	        _HDREffect.CurrentTechnique = _HDREffect.Techniques["CopyTextureToRenderTarget"];
	        _HDREffect.Parameters["g_texture"].SetValue(_scaledScene.GetTexture());
	        _rect.Width = _luminanceTargets[0].Width;
	        _rect.Height = _luminanceTargets[0].Height;
	        RenderPPSpriteBatch(_luminanceTargets[0], _scaledScene);
		
	        _HDREffect.CurrentTechnique = _HDREffect.Techniques["ScaleScene3x3"];
	        // i = 1 goes 256 to 64 and i = 2 goes 64 to 4.
	        for (int i = 1; i < 3; i++)
	        {
		        _HDREffect.Parameters["g_texture"].SetValue(_luminanceTargets[i - 1].GetTexture());
		        _rect.Width = _luminanceTargets[i].Width;
		        _rect.Height = _luminanceTargets[i].Height;
		        // Offsets here are computed from the destination size held in _rect, unlike the
		        // 4x4 pass, which uses the source size.
		        PrepareSampleOffsets(3, _rect.Width, _rect.Height);
                RenderPPSpriteBatch(_luminanceTargets[i], _luminanceTargets[i - 1]);
	        }
	
	        _HDREffect.CurrentTechnique = _HDREffect.Techniques["LerpLuminance"];
	        _HDREffect.Parameters["g_texture"].SetValue(_luminanceTargets[2].GetTexture());
	        _HDREffect.Parameters["g_lumTex"].SetValue(_prevLumTarget.GetTexture());
	        _rect.Width = _curLumTarget.Width;
	        _rect.Height = _curLumTarget.Height;
	        PrepareSampleOffsets(3, _rect.Width, _rect.Height);
	        RenderPPSpriteBatch(_curLumTarget, _luminanceTargets[2]);
	
	        // After the swap _prevLumTarget holds the value just written, so the next frame's lerp
	        // reads it through g_lumTex.
	        RenderTarget2D tmp = _curLumTarget;
	        _curLumTarget = _prevLumTarget;
	        _prevLumTarget = tmp;
        }

        /// <summary>
        /// Runs the BrightPass technique over the source into _brightPass.
        /// </summary>
        private void BrightPass(RenderTarget2D sourceTarget)
        {
            _d3dDevice.SetRenderTarget(0, _brightPass);

	        _HDREffect.CurrentTechnique = _HDREffect.Techniques["BrightPass"];
	        _HDREffect.Parameters["g_texture"].SetValue(sourceTarget.GetTexture());

	        RenderPPSpriteBatch(_brightPass, sourceTarget);
        }

        /// <summary>
        /// A separable blur: a horizontal 16-tap pass into _bloomTarget, then a vertical 16-tap
        /// pass written back into sourceTarget, so the source ends up holding the blurred result.
        /// </summary>
        private void BloomScene(RenderTarget2D sourceTarget)
        {
            _d3dDevice.SetRenderTarget(0, _bloomTarget);

	        int i = 0;

	        for (float x = -8; x < 8; x++, i++)
		        _sampleOffsets[i] = new Vector2((x + 0.5f) / _bloomTarget.Width, 0);

	        _HDREffect.Parameters["g_sampleOffsets"].SetValue(_sampleOffsets);
	
	        _HDREffect.CurrentTechnique = _HDREffect.Techniques["Bloom"];
	        _HDREffect.Parameters["g_texture"].SetValue(sourceTarget.GetTexture());

	        RenderPPSpriteBatch(_bloomTarget, sourceTarget);

	        _d3dDevice.SetRenderTarget(0, sourceTarget);

	        i = 0;
	        for (float y = -8; y < 8; y++, i++)
		        _sampleOffsets[i] = new Vector2(0, (y + 0.5f) / _bloomTarget.Height);
			
	        _HDREffect.Parameters["g_sampleOffsets"].SetValue(_sampleOffsets);
			
	        _HDREffect.Parameters["g_texture"].SetValue(_bloomTarget.GetTexture());
	        _rect.Width = sourceTarget.Width;
	        _rect.Height = sourceTarget.Height;
	        RenderPPSpriteBatch(sourceTarget, _bloomTarget);

        }

        public void RenderPPSpriteBatch(RenderTarget2D destTarget, RenderTarget2D sourceTarget)
        {
            RenderPPSpriteBatch(destTarget, sourceTarget, Color.White);
        }

        /// <summary>
        /// Draws the source texture over the whole destination with the HDR effect's current
        /// technique and first pass; callers set the technique and its parameters first, and
        /// blending is off, so the destination is overwritten.
        /// </summary>
        public void RenderPPSpriteBatch(RenderTarget2D destTarget, RenderTarget2D sourceTarget, Color color)
        {
            if (destTarget != null)
	        {
		        _rect.Width = destTarget.Width;
		        _rect.Height = destTarget.Height;
	        }
	        else
	        {
		        // A null destination means the back buffer, so the current viewport size is used.
		        _rect.Width = _d3dDevice.Viewport.Width;
		        _rect.Height = _d3dDevice.Viewport.Height;
	        }

	        _spriteBatch.Begin(SpriteBlendMode.None);
	        _HDREffect.Begin();
	        _HDREffect.CurrentTechnique.Passes[0].Begin();

            _spriteBatch.Draw(sourceTarget.GetTexture(), _rect, color);

	        _HDREffect.CurrentTechnique.Passes[0].End();
	        _HDREffect.End();
	        _spriteBatch.End();
        }

        /// <summary>
        /// Fills samples by samples offsets centred on the texel: samples = 4 gives x + 0.5 of
        /// -1.5, -0.5, 0.5, 1.5 texels (16 offsets), samples = 3 gives -1, 0, 1 (9 offsets).
        /// </summary>
        private void PrepareSampleOffsets(float samples, float sourceWidth, float sourceHeight)
        {
            int i = 0;
	        for (float y = -(samples / 2.0f); y < (samples / 2.0f); y++)
		        for (float x = -(samples / 2.0f); x < (samples / 2.0f); x++, i++)
			        _sampleOffsets[i] = new Vector2(((x + 0.5f) / sourceWidth),
					        (y + 0.5f) / sourceHeight);

	        _HDREffect.Parameters["g_sampleOffsets"].SetValue(_sampleOffsets);
        }

        private void PopGameState()
        {
            // OnEnd runs while the state is still on top, before it is removed.
            _gameStateStack.Peek().OnEnd();
            _gameStateStack.Pop();
        }

        /// <summary>
        /// Blurs _scaledScene in place, so ScaleScenePP must already have written this frame's
        /// scene to it.
        /// </summary>
        public void BloomPP()
        {
            if(!ScaleSceneEnabled || !BloomEnabled)
                return;

            BloomScene(_scaledScene);
        }

        /// <summary>
        /// Writes a 4x4-filtered quarter-size copy of the given scene into _scaledScene, with
        /// offsets from the source size.
        /// </summary>
        public void ScaleScenePP(RenderTarget2D sceneToScale)
        {
            if (!ScaleSceneEnabled)
                return;

            //Scale the scene down to the quarter-size _scaledScene
            _d3dDevice.SetRenderTarget(0, _scaledScene);
            _HDREffect.CurrentTechnique = _HDREffect.Techniques["ScaleScene4x4"];
            _HDREffect.Parameters["g_texture"].SetValue(sceneToScale.GetTexture());
            PrepareSampleOffsets(4f, sceneToScale.Width, sceneToScale.Height);
            RenderPPSpriteBatch(_scaledScene, sceneToScale);
        }
        
        /// <summary>
        /// Blends this frame's _bulletTarget with the previous blurred frame into the write buffer,
        /// then flips so that output becomes next frame's history; _bulletTarget must already hold
        /// this frame's bullets.
        /// </summary>
        public void MotionBlurPP()
        {
            if (!MotionBlurEnabled)
                return;

            //Clear it first
	        _d3dDevice.SetRenderTarget(0, _motionBlurDRT.RenderTarget);
	        _d3dDevice.Clear(Color.Black);
	
	        //Do the motion blur
	        _HDREffect.CurrentTechnique = _HDREffect.Techniques["MotionBlur"];
	        _HDREffect.Parameters["g_texture"].SetValue(_bulletTarget.GetTexture());
	        _HDREffect.Parameters["g_motTex"].SetValue(_motionBlurDRT.Texture);
	        RenderPPSpriteBatch(_motionBlurDRT.RenderTarget, _bulletTarget);

	        //Swap the buffers
	        _motionBlurDRT.FlipBuffers();
        }
    }
}
