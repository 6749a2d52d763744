// Stand-in for XNA 3.1: the game loop, its components, game time and the graphics device manager.
// Every frame advances game time by one TargetElapsedTime, so runs and tests repeat exactly; Run()
// paces frames at that rate in real time, while a test steps them with Tick() without waiting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get; internal set; }
        /// <summary>
        /// Equals the fixed game step in this stub, unlike XNA, where real time is measured by the
        /// clock.
        /// </summary>
        public TimeSpan ElapsedRealTime { get { return ElapsedGameTime; } }
        public TimeSpan TotalGameTime { get; internal set; }
    }

    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game) { Game = game; }

        public Game Game { get; private set; }
        public int UpdateOrder { get; set; }

        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }

        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public int DrawOrder { get; set; }

        public override void Initialize() { LoadContent(); }
        public virtual void Draw(GameTime gameTime) { }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        internal void Unload() { UnloadContent(); }
    }

    public class GameComponentCollection : List<IGameComponent>
    {
        internal Game owner;

        /// <summary>A component added once the game is initialized is initialized at once.</summary>
        public new void Add(IGameComponent component)
        {
            base.Add(component);
            if (owner.initialized)
                component.Initialize();
        }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            game.graphicsManager = this;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public ShaderProfile MinimumPixelShaderProfile { get; set; }
        public DepthFormat PreferredDepthStencilFormat { get; set; }
        public int PreferredBackBufferWidth { get; set; } = 800;
        public int PreferredBackBufferHeight { get; set; } = 600;
        public bool PreferMultiSampling { get; set; }

        /// <summary>
        /// Creates the device only on the first call, so later changes to the preferred sizes or
        /// multisampling have no effect, unlike XNA, which resets the device.
        /// </summary>
        public void ApplyChanges()
        {
            if (GraphicsDevice == null)
                GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }

    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsManager;
        internal bool initialized;
        bool exiting;
        int frame;
        readonly GameTime time = new GameTime();
        List<string> previousScreen = new List<string>();

        public Game()
        {
            Components = new GameComponentCollection { owner = this };
            Content = new ContentManager(this);
        }

        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; private set; }
        public GraphicsDevice GraphicsDevice { get { return graphicsManager.GraphicsDevice; } }
        /// <summary>
        /// Stored but never read: Tick always advances by TargetElapsedTime, whereas XNA with false
        /// runs a variable step.
        /// </summary>
        public bool IsFixedTimeStep { get; set; } = true;
        public TimeSpan TargetElapsedTime { get; set; } = TimeSpan.FromTicks(166667);

        public void Run()
        {
            DateTime next = DateTime.UtcNow;
            while (Tick())
            {
                next += TargetElapsedTime;
                TimeSpan wait = next - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
            }
        }

        /// <summary>
        /// Runs one frame: the first call creates the device and initializes the game. Input comes
        /// from the pad commands, then Update and Draw, then the text screen. After Exit() it
        /// unloads the content and answers false.
        /// </summary>
        internal bool Tick()
        {
            if (!initialized)
            {
                graphicsManager.ApplyChanges();
                Initialize();
            }
            if (!exiting)
            {
                frame++;
                PadCommands.NextFrame(this);
            }
            if (exiting)
            {
                UnloadContent();
                foreach (DrawableGameComponent component in Components.OfType<DrawableGameComponent>().ToList())
                    component.Unload();
                return false;
            }
            time.ElapsedGameTime = TargetElapsedTime;
            time.TotalGameTime += TargetElapsedTime;
            Update(time);
            SpriteBatch.screen.Clear();
            Draw(time);
            if (!SpriteBatch.screen.SequenceEqual(previousScreen))
            {
                Console.WriteLine("frame " + frame + ": " + string.Join(", ", SpriteBatch.screen));
                previousScreen = new List<string>(SpriteBatch.screen);
            }
            return true;
        }

        public void Exit()
        {
            exiting = true;
        }

        protected virtual void Initialize()
        {
            foreach (IGameComponent component in Components.ToArray())
                component.Initialize();
            initialized = true;
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            // Every GameComponent is updated, whereas XNA skips components whose Enabled is false,
            // a property this stub lacks.
            foreach (GameComponent component in Components.OfType<GameComponent>()
                .OrderBy(c => c.UpdateOrder).ToList())
                component.Update(gameTime);
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (DrawableGameComponent component in Components.OfType<DrawableGameComponent>()
                .OrderBy(c => c.DrawOrder).ToList())
                component.Draw(gameTime);
        }

        /// <summary>
        /// Empty: it disposes neither the components nor the device, unlike XNA.
        /// </summary>
        public void Dispose() { }
    }
}
