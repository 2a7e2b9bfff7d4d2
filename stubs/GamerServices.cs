// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE), which MonoGame does not have.
// Sign-in and the marketplace are console services that are not rebuilt here: nobody is signed
// in, and the calls that need a signed-in profile refuse. The game stays in trial unless a test
// sets it bought.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Only a test sets this; nothing in the game does.
        /// </summary>
        internal static bool IsBought;

        public static bool SimulateTrialMode { get; set; }

        public static bool IsTrialMode { get { return SimulateTrialMode || !IsBought; } }

        /// <summary>
        /// The Guide overlay never opens here.
        /// </summary>
        public static bool IsVisible { get { return false; } }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            RequireSignedIn(player);
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            RequireSignedIn(player);
        }

        static void RequireSignedIn(PlayerIndex player)
        {
            if (Gamer.SignedInGamers[player] == null)
                throw new InvalidOperationException("No profile is signed in on controller " + player + ".");
        }
    }

    public class Gamer
    {
        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
    }

    public class SignedInGamerCollection
    {
        /// <summary>
        /// Null for every controller: nobody signs in here.
        /// </summary>
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
