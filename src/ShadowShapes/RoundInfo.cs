/*
 * GameData holds one match: which gamepad slots are human, which CPU names were drawn, each
 * player's score, and one RoundInfo per round, advanced by AddNextRound. Player indices list
 * humans first, then CPUs, and GetPlayerName follows the same order. RoundInfo records the correct
 * item among the choices, maps its position to A, B, X or Y, and sizes its guess, time and score
 * arrays by player count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using ScreenManagement;

namespace ShadowShapes
{
    class RoundInfo
    {
        public readonly Item Item;
        public readonly Item[] Choices;

        public readonly Buttons CorrectButton;

        public readonly Buttons[] PlayerGuesses;
        public readonly TimeSpan[] TimeToGuess;
        public readonly int[] PlayerScores;

        public RoundInfo(int playerCount, Item item, Item[] choices)
        {
            Item = item;
            Choices = choices;
            int index = 0;
            // Finds the correct item's position using Item's == operator.
            for (; index < choices.Length; index++)
            {
                if (item == choices[index]) break;
            }
            if (index >= choices.Length)
                throw new ArgumentException("choices didn't contain correct item! " + item + " in ");

            // The position must be 0 to 3, or GetButtonByIndex throws, so the correct item has to
            // be among the first four choices.
            CorrectButton = GameData.GetButtonByIndex(index);

            PlayerGuesses = new Buttons[playerCount];
            TimeToGuess = new TimeSpan[playerCount];
            PlayerScores = new int[playerCount];
        }

        public int CorrectIndex { get { return GameData.GetIndexOfButton(CorrectButton); } }
        public bool IsCorrect(int playerIndex) { return PlayerGuesses[playerIndex] == CorrectButton; }
    }

    class GameData
    {
        private const int MaxPlayers = 4;
        /// <summary>
        /// Used as a set: the key and value are the same item.
        /// </summary>
        private readonly Dictionary<Item, Item> UsedItems = new Dictionary<Item, Item>();
        public readonly PlayerIndex[] Humans;
        public readonly int[] Cpus;
        public readonly int RoundCount;
        public readonly int[] Scores;
        public readonly RoundInfo[] RoundResults;

        public readonly int DoublePtRoundIx;
        public readonly int ExtraLightningRounds;
        private int lightningIndex;

        public GameData(bool c1, bool c2, bool c3, bool c4, int cpus, int rounds)
        {
            List<PlayerIndex> humanList = new List<PlayerIndex>(MaxPlayers);
            if (c1) humanList.Add(PlayerIndex.One);
            if (c2) humanList.Add(PlayerIndex.Two);
            if (c3) humanList.Add(PlayerIndex.Three);
            if (c4) humanList.Add(PlayerIndex.Four);

            if (humanList.Count + cpus > MaxPlayers)
                throw new ArgumentException("Too many players, Max is " + MaxPlayers + ". Ctrl=" + humanList.Count + ", Cpu=" + cpus);
            Humans = humanList.ToArray();

            // Keys are indices into CpuNamesMixed. The loop draws again until it finds an unused
            // index, so cpus must not exceed the number of names or it cannot finish.
            Dictionary<int, object> seen = new Dictionary<int, object>(Math.Max(1, cpus));
            for (int c = 0, newC; c < cpus; )
            {
                do newC = Utils.Random.Next(Utils.CpuNamesMixed.Length); while (newC < 0 || seen.ContainsKey(newC));
                seen.Add(newC, null);
                c++;
            }
            Cpus = seen.Keys.ToArray();

            Scores = new int[PlayerCount];
            // For example, 3 rounds gives index 2, 4 gives 1, 5 gives 2 and 10 gives 4.
            DoublePtRoundIx = rounds == 3 ? 2 : (rounds - 1) / 2;
            // Below 5 rounds there are none; 5 gives 2, 10 gives 3 and 20 gives 4. With 10 rounds,
            // RoundCount becomes 13.
            ExtraLightningRounds = rounds >= 5 ? 2 + rounds / 10 : 0;
            RoundCount = rounds + ExtraLightningRounds;
            // Starts at -1 so the first AddNextRound moves to round 0, and CurrentRound stays null
            // until then.
            RoundIndex = -1;
            RoundResults = new RoundInfo[RoundCount];
        }

        public int RoundIndex { get; private set; }
        /// <summary>
        /// With 10 rounds, RoundCount is 13 and ExtraLightningRounds is 3, so this is true for
        /// RoundIndex 9 through 12.
        /// </summary>
        public bool IsLightningRound { get { return ExtraLightningRounds <= 0 ? false : RoundIndex >= RoundCount - (1 + ExtraLightningRounds); } }
        public int PlayerCount { get { return Humans.Length + Cpus.Length; } }
        public RoundInfo CurrentRound { get { return RoundIndex < RoundCount && RoundIndex >= 0 ? RoundResults[RoundIndex] : null; } }

        public void AddNextRound(Item itemChosen, Item[] itemChoices)
        {
            // Past the last round the index still grows but nothing is stored; the item is still
            // recorded as used.
            if (++RoundIndex < RoundCount)
                RoundResults[RoundIndex] = new RoundInfo(PlayerCount, itemChosen, itemChoices);

            UsedItems[itemChosen] = itemChosen;
        }

        public string GetPlayerName(int pIndex)
        {
            string name = "CPU";
            // Humans get "Player n", or the Gamertag of a gamer signed in on their slot. CPUs get
            // "CPU - " followed by their drawn name.
            if (pIndex < Humans.Length)
            {
                name = "Player " + (pIndex + 1);
                if (Gamer.SignedInGamers[Humans[pIndex]] != null)
                    name = Gamer.SignedInGamers[Humans[pIndex]].Gamertag;
            }
            else
            {
                name += " - " + Utils.CpuNamesMixed[Cpus[pIndex - Humans.Length]];
            }
            return name;
        }

        public bool IsItemAlreadyUsed(Item item)
        {
            return UsedItems.ContainsKey(item);
        }

        #region Get/From Key/Button
        public static Buttons GetButtonByIndex(int index)
        {
            switch (index)
            {
                case 0: return Buttons.A;
                case 1: return Buttons.B;
                case 2: return Buttons.X;
                case 3: return Buttons.Y;
                default: throw new ArgumentOutOfRangeException("GetButtonByIndex cannot accept index " + index);
            }
        }

        public static int GetIndexOfButton(Buttons button)
        {
            switch (button)
            {
                case Buttons.A: return 0;
                case Buttons.B: return 1;
                case Buttons.X: return 2;
                case Buttons.Y: return 3;
                default: throw new ArgumentOutOfRangeException("GetIndexOfButton doesn't accept buttons except ABXY, given " + button);
            }
        }

        /// <summary>
        /// Maps each face button to the keyboard letter of the same name, so keyboard play can use
        /// the same A/B/X/Y answers.
        /// </summary>
        public static Keys GetKeyFromButton(Buttons btn)
        {
            switch (btn)
            {
                case Buttons.A: return Keys.A;
                case Buttons.B: return Keys.B;
                case Buttons.X: return Keys.X;
                case Buttons.Y: return Keys.Y;
            }
            throw new ArgumentException("Only works with ABXY!");
        }
        #endregion

    }
}
