using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peldaro.Tests
{
    /// <summary>
    /// Starts the game as Program.Main does, fed by a pad script, and steps its frames without
    /// waiting; the text screen it prints is kept in Screen.
    /// </summary>
    public class GameRun : IDisposable
    {
        public readonly global::Peldaro.Peldaro Game;
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;
        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "peldaro-tests");

        public GameRun(string script, bool paid = false)
        {
            Guide.IsTrialMode = !paid;
            StorageDevice.Root = SaveFolder;
            PadCommands.Source = new StringReader(script.Replace(';', '\n'));
            Console.SetOut(output);
            Game = new global::Peldaro.Peldaro();
        }

        public string Screen { get { return output.ToString(); } }

        /// <summary>Steps the given number of frames, or until the game exits.</summary>
        public GameRun Frames(int count)
        {
            for (int i = 0; i < count && Game.Tick(); ++i) { }
            return this;
        }

        /// <summary>Runs the whole script, until the game exits.</summary>
        public GameRun ToEnd()
        {
            while (Game.Tick()) { }
            return this;
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Guide.IsTrialMode = true;
            Game.Dispose();
        }
    }
}
