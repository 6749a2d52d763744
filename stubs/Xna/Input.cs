// Stand-in for XNA 3.1: the gamepads and the keyboard (devices). Pad One is connected, the others
// are not; its input is read from the pad commands on standard input, one line a frame:
// a Buttons name (down this frame), "left X Y" / "right X Y" (the stick stays there),
// "key NAME" (that key down this frame), "wait N" (N frames with nothing new),
// "quit" or the end of input (Exit), anything else prints "unknown command: ...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.Xna.Framework.Input
{
    public enum Buttons { A, B, X, Start, DPadDown, DPadUp }

    public enum Keys { NumPad1, NumPad2, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9 }

    public struct GamePadThumbSticks
    {
        internal Vector2 left, right;

        public Vector2 Left { get { return left; } }
        public Vector2 Right { get { return right; } }
    }

    public struct GamePadState
    {
        internal bool connected;
        internal GamePadThumbSticks sticks;
        internal HashSet<Buttons> down;

        public bool IsConnected { get { return connected; } }
        public GamePadThumbSticks ThumbSticks { get { return sticks; } }
        public bool IsButtonDown(Buttons button) { return down != null && down.Contains(button); }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            if (playerIndex != PlayerIndex.One)
                return new GamePadState();
            return new GamePadState { connected = true, sticks = PadCommands.sticks, down = PadCommands.buttons };
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return playerIndex == PlayerIndex.One;
        }
    }

    public struct KeyboardState
    {
        internal HashSet<Keys> down;

        public bool IsKeyDown(Keys key) { return down != null && down.Contains(key); }
    }

    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            return new KeyboardState { down = PadCommands.keys };
        }
    }

    /// <summary>Feeds pad One and the keyboard from the pad commands, one line a frame.</summary>
    internal static class PadCommands
    {
        /// <summary>Where the commands come from; a test puts its own script here.</summary>
        internal static TextReader Source = Console.In;
        internal static GamePadThumbSticks sticks;
        internal static HashSet<Buttons> buttons = new HashSet<Buttons>();
        internal static HashSet<Keys> keys = new HashSet<Keys>();
        static int waiting;

        internal static void NextFrame(Game game)
        {
            // New sets each frame, so a state read last frame keeps what was down then.
            buttons = new HashSet<Buttons>();
            keys = new HashSet<Keys>();
            if (waiting > 0)
            {
                waiting--;
                return;
            }
            string line = Source.ReadLine();
            if (line == null)
            {
                game.Exit();
                return;
            }
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            Buttons button;
            Keys key;
            float x, y;
            int frames;
            if (line.Trim() == "quit")
                game.Exit();
            else if (words.Length == 1 && Enum.TryParse(words[0], out button) && Enum.IsDefined(button))
                buttons.Add(button);
            else if (words.Length == 3 && (words[0] == "left" || words[0] == "right")
                && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                if (words[0] == "left")
                    sticks.left = new Vector2(x, y);
                else
                    sticks.right = new Vector2(x, y);
            }
            else if (words.Length == 2 && words[0] == "key" && Enum.TryParse(words[1], out key) && Enum.IsDefined(key))
                keys.Add(key);
            else if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out frames) && frames > 0)
                waiting = frames - 1;
            else
                Console.WriteLine("unknown command: " + line);
        }
    }
}
