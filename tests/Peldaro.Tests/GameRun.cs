using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Peldaro.Levels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peldaro.Tests
{
    /// <summary>
    /// Starts the game as Program.Main does and plays pad scripts into it, stepping its frames
    /// without waiting. Commands are separated by ';'.
    /// </summary>
    public class GameRun : IDisposable
    {
        /// <summary>From the start to the challenge menu, through the title and the trial intro.</summary>
        public const string ToChallengeMenu = "wait 700;A;wait 300;A;wait 300";
        /// <summary>From the challenge menu's held button to a running challenge.</summary>
        public const string ToRunning = "A;wait 400;A;wait 300;A;wait 100";

        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "peldaro-tests");
        public readonly global::Peldaro.Peldaro Game;
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;

        public GameRun(bool paid = false, bool keepSaves = false)
        {
            ResetStatics();
            if (!keepSaves && Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
            Guide.IsTrialMode = !paid;
            PadCommands.sticks = new GamePadThumbSticks();
            StorageDevice.Root = SaveFolder;
            Console.SetOut(output);
            Game = new global::Peldaro.Peldaro();
        }

        public LevelBase Level { get { return Game.myWorld.myLevel; } }

        /// <summary>Plays the script, one command a frame, and answers what the text screen printed meanwhile.</summary>
        public string Play(string script)
        {
            string[] commands = script.Split(';');
            int frames = 0;
            foreach (string command in commands)
                frames += command.StartsWith("wait ") ? int.Parse(command.Substring(5)) : 1;
            PadCommands.Source = new StringReader(string.Join("\n", commands));
            int start = output.GetStringBuilder().Length;
            for (int i = 0; i < frames && !Ended; ++i)
                Ended = !Game.Tick();
            return output.ToString().Substring(start);
        }

        /// <summary>True once the game has exited.</summary>
        public bool Ended { get; private set; }

        /// <summary>
        /// The game keeps its singletons in static fields of their own type: each run starts them
        /// anew, as a new process would. Its other statics are set again by its own Initialize.
        /// </summary>
        static void ResetStatics()
        {
            foreach (Type type in typeof(global::Peldaro.Peldaro).Assembly.GetTypes())
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (field.FieldType == type && !field.IsLiteral)
                        field.SetValue(null, type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                            Type.EmptyTypes) == null ? null : Activator.CreateInstance(type, true));
        }

        /// <summary>A private field of the game's own, read as its code keeps it.</summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(name);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Guide.IsTrialMode = true;
            Game.Dispose();
        }
    }
}
