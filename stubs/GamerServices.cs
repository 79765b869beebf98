// A plain stand-in for Xbox LIVE (sign-in, marketplace, trial, presence), which is not
// rebuilt here: only the members the game calls. Nobody is signed in, no store or sign-in
// service answers, and the game is a trial; only a test may switch the trial off.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Concentrix.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        public static bool IsTrialMode { get; internal set; } = true;
        public static bool IsVisible { get { return false; } }
        public static void ShowSignIn(int paneCount, bool onlineOnly) { }
        public static void ShowMarketplace(PlayerIndex player) { }
    }

    public enum GamerPresenceMode { AtMenu, Level }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class SignedInGamer
    {
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();
    }

    public class SignedInGamerCollection
    {
        public int Count { get { return 0; } }
        public SignedInGamer this[int index] { get { return null; } }
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public static class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }
}
