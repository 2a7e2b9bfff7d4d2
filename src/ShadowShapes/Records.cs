/*
 * Keeps the player's saved records: games played per difficulty and match length, and a counter
 * per item, which gate longer matches and hard mode. Load seeds every known item and reads the
 * saved file; Save rewrites the file after each recorded game. Neither touches the file in trial
 * mode, and both swallow any I/O exception. Vibrator queues timed controller rumbles that a game
 * component starts and stops each frame.
 */
using System;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using System.Collections.Generic;
using ShadowShapes.Menus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ShadowShapes
{
    static class Records
    {
        public static readonly string RecordFile = "rec.dat";
        private const int RecDataVersion = 1;

        public static Dictionary<string, int> ItemsEncountered = new Dictionary<string, int>();
        /// <summary>
        /// Row 0 counts games on difficulty 0 (easy) and row 1 counts every other difficulty;
        /// columns follow RoundLengths order.
        /// </summary>
        private static int[,] GamesPlayed = new int[2, RoundsMenuScreen.MaxRoundLengths];

        public static void AddGamePlayed(int roundCount)
        {
            // roundCount must be one of RoundLengths: for 10 the loop stops with rci at 2, while
            // for an unlisted count rci stays -1 and the array access throws.
            int rci = -1;
            for (int i = 0; i < RoundsMenuScreen.MaxRoundLengths && rci < 0; ++i)
            {
                if (roundCount == RoundsMenuScreen.RoundLengths[i])
                    rci = i;
            }

            ++GamesPlayed[TitleScreen.DifficultySetting == 0 ? 0 : 1, rci];
            Save();
        }

        public static int GetGamesPlayed(int roundCountIndex, bool isEasy)
        {
            return GamesPlayed[isEasy ? 0 : 1, roundCountIndex];
        }

        public static int TotalGames
        {
            get
            {
                int total = 0;
                int lengths = RoundsMenuScreen.MaxRoundLengths;
                // Walks the table flattened; with 6 lengths, i = 7 reads [1, 1].
                for (int i = 0; i < 2 * lengths; ++i)
                    total += GamesPlayed[i / lengths, i % lengths];

                return total;
            }
        }

        public static bool HardUnlocked
        {
            get
            {
                // Games on either difficulty count toward the threshold of 3.
                return TotalGames >= 3;
            }
        }

        public static int GetItemsEncountered()
        {
            int count = 0;
            foreach (string s in ItemsEncountered.Keys)
            {
                if (ItemsEncountered[s] > 0)
                    ++count;
            }
            return count;
        }

        public static int GetItemsGuessedCorrect()
        {
            int count = 0;
            foreach (string s in ItemsEncountered.Keys)
            {
                // Counts items above 1, where GetItemsEncountered counts those above 0.
                if (ItemsEncountered[s] > 1)
                    ++count;
            }
            return count;
        }

        public static void Load(bool isTrial)
        {
            // A filled dictionary marks an earlier call; seeding again would also throw on
            // duplicate keys.
            if (ItemsEncountered.Count > 0)
                throw new InvalidOperationException("Records.Load called twice");

            // Seeding with every known item means ReadItemData accepts only names present here.
            foreach (string s in Items.GetAllItems())
                ItemsEncountered.Add(s, 0);

            if (isTrial)
                return;

            try
            {
                using (IsolatedStorageFile iso = Utils.GetIso())
                {
                    if (iso.FileExists(RecordFile))
                    {
                        using (IsolatedStorageFileStream stream = iso.OpenFile(RecordFile, FileMode.Open))
                        {
                            using (BinaryReader br = new BinaryReader(stream))
                            {
                                // A file with another version number is ignored and every count
                                // stays at zero. An exception partway through is swallowed and
                                // keeps whatever was read before it.
                                if (br.ReadInt32() == RecDataVersion)
                                {
                                    ReadGameData(br);
                                    ReadItemData(br);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        public static void Save()
        {
            if (Guide.IsTrialMode)
                return;
            
            try
            {
                using (IsolatedStorageFile iso = Utils.GetIso())
                {
                    // Layout is the version, the 2 by 6 table row by row, the item count, then
                    // name and count pairs. Create truncates any existing file.
                    using (IsolatedStorageFileStream stream = iso.OpenFile(RecordFile, FileMode.Create))
                    {
                        using (BinaryWriter bw = new BinaryWriter(stream))
                        {
                            bw.Write(RecDataVersion);
                            WriteGameData(bw);
                            WriteItemData(bw);
                        }
                    }
                }
            }
            catch { }
        }

        static void ReadGameData(BinaryReader br)
        {
            for (int i = 0; i < GamesPlayed.GetLength(0); i++)
            {
                for (int j = 0; j < GamesPlayed.GetLength(1); j++)
                {
                    GamesPlayed[i, j] = br.ReadInt32();
                }
            }
        }
        static void WriteGameData(BinaryWriter bw)
        {
            for (int i = 0; i < GamesPlayed.GetLength(0); i++)
            {
                for (int j = 0; j < GamesPlayed.GetLength(1); j++)
                {
                    bw.Write(GamesPlayed[i, j]);
                }
            }
        }
        static void ReadItemData(BinaryReader br)
        {
            int itemCount = br.ReadInt32();
            for (int i = 0; i < itemCount; ++i)
            {
                string itemName = br.ReadString();
                int count = br.ReadInt32();
                // Names outside the current item list are skipped, and negative counts are clamped
                // to zero.
                if (ItemsEncountered.ContainsKey(itemName))
                    ItemsEncountered[itemName] = Math.Max(0, count);
            }
        }
        static void WriteItemData(BinaryWriter bw)
        {
            // The count written matches the number of pairs that follow, because both use the same
            // above-zero filter.
            bw.Write(GetItemsEncountered());
            foreach (string s in ItemsEncountered.Keys)
            {
                if (ItemsEncountered[s] > 0)
                {
                    bw.Write(s);
                    bw.Write(ItemsEncountered[s]);
                }
            }
        }


        public static bool UnlockedRoundIndex(int i)
        {
            // Indices 0 to 2 are open. A later index opens after 3 games at the previous length
            // across both difficulties, or once TotalGames reaches 10*(i-2)*(i-2.5): 5 for index
            // 3, 30 for 4, 75 for 5.
            if (i <= 2) //first three always unlocked
                return true;
            else if (GamesPlayed[0, i-1] + GamesPlayed[1, i-1] >= 3)
                return true;
            else
                return TotalGames >= 10 * ((i-2)*(i-2.5f));
        }
    }

    /// <summary>
    /// Pulse only records a request per player; the motors are switched by VibeComp's update, so
    /// Init must have added it before any pulse starts.
    /// </summary>
    public static class Vibrator
    {
        public static TimeSpan DefaultPulseTime = TimeSpan.FromMilliseconds(270);
        public static float DefaultPowerLeft = .35f;
        public static float DefaultPowerRight = .35f; 

        /// <summary>
        /// Per player: TimeSpan.MinValue means a pulse waits to start, Zero means idle, and any
        /// other value is the game time the pulse began.
        /// </summary>
        private static TimeSpan[] pulses = new TimeSpan[4] { TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero };
        private static PulseData[] pulseSettings = new PulseData[4];

        public static void Init(Game game)
        {
            // Adds at most one VibeComp per game; later calls find it by exact type and return.
            foreach (var c in game.Components)
            {
                if (c.GetType() == typeof(VibeComp))
                    return;
            }
            VibeComp vc = new VibeComp(game);
            game.Components.Add(vc);
        }

        public static void Pulse(PlayerIndex playerIndex)
        {
            Pulse(playerIndex, DefaultPulseTime, DefaultPowerLeft, DefaultPowerRight);           
        }

        public static void Pulse(PlayerIndex playerIndex, TimeSpan duration)
        {
            Pulse(playerIndex, duration, DefaultPowerLeft, DefaultPowerRight);            
        }
        public static void Pulse(PlayerIndex playerIndex, float leftPower, float rightPower)
        {
            Pulse(playerIndex, DefaultPulseTime, leftPower, rightPower);
        }

        /// <summary>
        /// Rejects a non-positive duration or both powers at or below zero, then clamps each power
        /// to 0..1. A new pulse replaces any running one for that player and restarts its timer.
        /// </summary>
        public static void Pulse(PlayerIndex playerIndex, TimeSpan duration, float leftPower, float rightPower)
        {
            if (duration <= TimeSpan.Zero)
                throw new ArgumentException("duration must be greater than TimeSpan.Zero");

            if (leftPower <= 0 && rightPower <= 0)
                throw new ArgumentException("must set either left or right power > 0");
   
            //this is a special value showing that the pulse needs to be started
            int pindex = (int)playerIndex;
            pulses[pindex] = TimeSpan.MinValue;

            // copy these so we can set it all up early and fire at will during our game loop
            // Power is clamped to the range 0..1.
            pulseSettings[pindex] = new PulseData(duration, MathHelper.Clamp(leftPower, 0, 1), MathHelper.Clamp(rightPower, 0, 1));
        }

        public static void CancelPulse(PlayerIndex playerIndex)
        {
            // turn off immediately
            GamePad.SetVibration(playerIndex, 0, 0);

            // set the start to zero so we'll start again if necessary
            pulses[(int)playerIndex] = TimeSpan.Zero;
        }

        //this determines which players actually get rumbles and also shuts off rumbles when needed
        //  (a default rumble could be passed, but no way to stop them besides waiting for the preset time to expire) 
        static void update(GameTime gt)
        {
            // A pending pulse turns the motors on and stamps its start time; a running pulse stops
            // once elapsed game time reaches its duration.
            for (int i = 0; i < pulses.Length; i++)
            {
                if (pulses[i] == TimeSpan.MinValue) //this is a special value showing that the pulse needs to be started
                {
                    GamePad.SetVibration((PlayerIndex)i, pulseSettings[i].Left, pulseSettings[i].Right);

                    pulses[i] = gt.TotalGameTime;
                }
                else if (pulses[i] == TimeSpan.Zero) //0 is the special value showing that no rumble is occurring
                    continue;
                else if (gt.TotalGameTime - pulses[i] >= pulseSettings[i].Duration)
                {
                    CancelPulse((PlayerIndex)i);
                }
            }
        }

        class VibeComp : GameComponent
        {
            public VibeComp(Game g) : base(g) { }

            public override void Update(GameTime gameTime)
            {
                update(gameTime);
                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Snapshot of one request, taken when Pulse is called and read by update on later frames.
        /// </summary>
        struct PulseData
        {
            public readonly TimeSpan Duration;
            public readonly float Left;
            public readonly float Right;

            public PulseData(TimeSpan dur, float left, float right)
            {
                this.Duration = dur;
                this.Left = left;
                this.Right = right;
            }

        }
    }
}
