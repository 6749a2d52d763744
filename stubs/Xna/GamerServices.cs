// Stand-in for XNA 3.1's gamer services (the guide, marketplace and sign-in services). The game is
// always unpaid: IsTrialMode answers true whatever SimulateTrialMode says, and only a test's own call
// sets it otherwise. The marketplace and sign-in print one line and change nothing. Pad One holds
// one signed-in gamer, named after the system user, allowed to purchase. The storage device
// selector completes at once.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        public static bool IsTrialMode { get; internal set; } = true;
        public static bool SimulateTrialMode { get; set; }
        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("guide: marketplace for " + player);
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("guide: sign-in for " + (PlayerIndex)(paneCount - 1));
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new SelectorResult { AsyncState = state };
            callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        class SelectorResult : IAsyncResult
        {
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return true; } }
    }

    public class Gamer
    {
        static readonly SignedInGamerCollection signedIn = new SignedInGamerCollection();

        public string Gamertag { get; internal set; }
        public static SignedInGamerCollection SignedInGamers { get { return signedIn; } }
    }

    public class SignedInGamer : Gamer
    {
        readonly GamerPrivileges privileges = new GamerPrivileges();

        public GamerPrivileges Privileges { get { return privileges; } }
    }

    public class SignedInGamerCollection
    {
        readonly SignedInGamer one = new SignedInGamer { Gamertag = Environment.UserName };

        public SignedInGamer this[PlayerIndex index]
        {
            get { return index == PlayerIndex.One ? one : null; }
        }
    }
}
