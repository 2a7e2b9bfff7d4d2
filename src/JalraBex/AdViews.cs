/*
 * Runs an in-game advert flow for other titles. AdViewScreen waits until it is fully active,
 * switches its UnAdComp on and adds it to the game's components, then exits once that component's
 * Visible flag turns false. UnAd holds the text for one advertised title, plus box art and
 * screenshot textures. These are loaded lazily from its ContentManager under asset names built
 * from ContentPrefix, and each is cached after the first load. Ads is a static table of raw
 * strings for six titles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JalraBex {
    /// <summary>
    /// Screen that hands control to an UnAdComp while it is on top, and closes itself when that
    /// component hides.
    /// </summary>
    class AdViewScreen : ScreenManagement.GameScreen {
        readonly UnAdComp AdComp;
        bool added;

        public AdViewScreen(PlayerIndex pi, UnAdComp adComp) {
            AdComp = adComp;
            // Both the fade-in and the fade-out take 250 ms.
            TransitionOnTime = TransitionOffTime = TimeSpan.FromMilliseconds(250);
            // The player index is assigned here, before Update adds the component to the game.
            AdComp.ControllingPlayer = pi;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            // Nothing happens while the screen is still transitioning on, or once it is exiting,
            // so ExitScreen is requested at most once per activation.
            if(ScreenState == ScreenManagement.ScreenState.Active && !IsExiting) {
                if (!added) {
                    // The chained assignment sets Visible, Enabled and added all to true. The
                    // added flag makes sure the component goes into Game.Components only once.
                    AdComp.Visible = AdComp.Enabled = added = true;
                    this.Owner.Game.Components.Add(AdComp);
                } else if (!AdComp.Visible) {
                    ExitScreen();
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }

    /// <summary>
    /// One advertised title, with its descriptive strings and lazily loaded textures. A null
    /// texture field means it has not been loaded yet.
    /// </summary>
    public class UnAd {
        public readonly ContentManager Content;
        public readonly string Title, ContentPrefix, ShortDescription, LongDescription, Keywords;
        public float BoxAspect = 0.7083333f;

        Texture2D BoxArt;
        Texture2D[] Screens;

        public UnAd(ContentManager cmgr, string title, string contentPrefix,
            string shortDesc, string longDesc) : this(cmgr, title, contentPrefix,
                shortDesc, longDesc, null) { }

        public UnAd(ContentManager cmgr, string title, string contentPrefix,
            string shortDesc, string longDesc, string keywords) {
            Content = cmgr;
            Title = title;
            ContentPrefix = contentPrefix;
            ShortDescription = shortDesc;
            LongDescription = longDesc;
            Keywords = keywords;
        }

        /// <summary>
        /// Each inner array lists title, content prefix, short description, long description and
        /// keywords, the same order as the six-argument constructor after the ContentManager. For
        /// example, prefix "flip" yields the assets "flipbox", "flip0", "flip1" and so on.
        /// </summary>
        public static readonly string[][] Ads = {
            new [] {
                "Flip Cup",
                "flip",
                "Flip Cup is our newest Xbox drinking game, so stock the fridge and get ready for company.",
                "This is our best drinking game yet! Supporting up to 4 teams and 40 players, you'll " +
                    "have to chug and flip as quickly as you can - but watch out for penalty drinks! Flip " +
                    "Cup is a great fit for any party, so try it today!",
                "\"xbox bing: flip cup\""
            },
            new [] {
                "Fiskal Clif",
                "fiskal",
                "One cat - Fiskal Clif - and one car - AMERICar - team up to save the U.S. of A. in this adrenaline-fueled speed run.",
                "Help save the United Sellers of Automobiles, who have exhausted their foreign investors' loans, by " +
                    "taking the wheel of AmeriCar. The faster you help Fiskal Clif drive, the more money will appear on " +
                    "the track to collect - but one wrong turn will send you over the cliff!",
                "\"xbox bing: fiskal clif\""
            },

            new [] {
                "Drinkards Beer Pong",
                "dbp", 
                "Drinkards Beer Pong mixes up a cocktail of drinking and intense competition. Don't start a riot.",
                "With 3D Physics, 3 detailed Venues, and over 25 unlockable Tables, this game goes balls deep! 2 or 4 " +
                    "Players or CPUs. Customizable House Rules for Re-racks, Island Shots, Bounces, and more. " +
                    "Did we forget LIVE multiplayer? Socialize weekly on Beer Pong Thursday. Challenge the Global High " +
                    "Scores in Streak Mode. Check those screenshots!",
                "\"xbox bing: drinkards\""
            },
            new [] {
                "3D-struction",
                "_3D-", 
                "3D-struction brings eye-popping 3D graphics to a revamped classic game. Get your glasses.",
                "Supporting 3D-TV, Anaglyph 3D (Red/Cyan and Green/Magenta), and even Cross-Eyed 3D, this " +
                    "game will pop! Peer through layers of blocks as you clear 35 finely crafted puzzles alone " +
                    "or with a friend. Earn the maximum of 4 Stars of Commendation on a level, then try to get " +
                    "the best Global High Score!",
                "\"xbox bing: colored glasses\""
            },
            new [] {
                "Drinkards",
                "drinkards", 
                "Drinkards lowers inhibition, may cause chaos, and increases mood. Please play responsibly.",
                "Drinkards is the best party on Xbox! Bring your friends, then start drawing cards. The cards dictate " +
                    "who must drink. Try to stay sober though, or you'll quickly start failing both of two Sobriety Tests " +
                    "-- and lowest BAC wins! Up to 30 friends can play, so invite everyone! Please enjoy responsibly.",
                "\"xbox bing: drinkards\""
            },

            new [] {
                "Snowball Showdown",
                "snowshow", 
                "In Snowball Showdown, don your mittens for intense 2D combat on 5 maps with 6 winter weapons!",
                "Snowball Showdown pits you against friends and the world! A charming multiplayer shooter that provides " +
                    "the excitement of a snowball fight no matter what the weather is like outside! With Quick and Private " +
                    "game modes on Xbox LIVE, plus multiplayer splitscreen, this is the \"coolest\" shooter around.",
                "\"xbox bing: snowball showdown\""
            }

        };

        /// <summary>
        /// Loads the box art on first call and returns the cached texture afterwards.
        /// </summary>
        public Texture2D GetBox() {
            if (BoxArt == null) {
                LoadBox();
            }
            return BoxArt;
        }

        /// <summary>
        /// Forces the screenshot scan first. The count can be zero if no asset named prefix plus
        /// "0" loads.
        /// </summary>
        public int GetScreenCount() {
            if (Screens == null) {
                LoadScreens();
            }
            return Screens.Length;
        }

        public Texture2D GetScreen(int index) {
            if (Screens == null) {
                LoadScreens();
            }
            // The index is not range-checked here; a bad index throws from the array access.
            return Screens[index];
        }

        public void LoadBox() {
            if (BoxArt != null) {
                return;
            }
            // The prefix and "box" are joined with no separator, so prefix "dbp" loads asset
            // "dbpbox".
            BoxArt = Content.Load<Texture2D>(ContentPrefix + "box");
        }

        public void LoadScreens() {
            if (Screens != null) {
                return;
            }

            List<Texture2D> scrAry = new List<Texture2D>();

            // The loop has no condition. It ends only when a load throws, so numbering must be
            // contiguous from 0: if "dbp0" and "dbp2" exist but "dbp1" does not, only one screen
            // is found.
            for (int i = 0; ; i++) {
                try {
                    scrAry.Add(Content.Load<Texture2D>(ContentPrefix + i.ToString()));
                } catch {
                    break;
                }
            }

            // Screens becomes non-null even when empty, so a failed scan is never retried.
            Screens = scrAry.ToArray();
        }
    }
}
