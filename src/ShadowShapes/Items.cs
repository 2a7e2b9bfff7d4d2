/*
 * Static registry of items read from Content/items.xml. LoadContent builds every item into
 * ItemList and also puts trial-flagged ones into TrialItems; it must run before the other members
 * are used. ItemCount and SelectNextItem pick the pool by checking trial mode on each call.
 * GetAllItems and GetItem always use the full list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;

namespace ShadowShapes {
    static class Items {
        public static readonly string XmlItemsFile = "Content/items.xml";

        static readonly Dictionary<string, Item> ItemList = new Dictionary<string, Item>();
        static readonly Dictionary<string, Item> TrialItems = new Dictionary<string, Item>();

        public static void LoadContent(Game g) {
            using XmlReader xml = XmlReader.Create(XmlItemsFile);
            // Scans the whole document. Any element other than an item element is skipped,
            // wherever it appears.
            while(xml.Read()) {
                if(xml.NodeType != XmlNodeType.Element || xml.Name != Item.XmlItemName)
                    continue;
                var item = new Item(g, xml);
                // Dictionary.Add throws on a duplicate name, which aborts loading. Calling
                // LoadContent a second time hits the same duplicates.
                ItemList.Add(item.Name, item);
                if (item.InTrial) {
                    TrialItems.Add(item.Name, item);
                }
            }
            // Loading fails unless the full list and the trial subset each hold at least four
            // items.
            if(ItemList.Count < 4)
                throw new InvalidOperationException("Infinite loops, less than 4 items.");
            if(TrialItems.Count < 4)
                throw new InvalidOperationException("Infinite loops, less than 4 items (trial).");
        }

        public static int ItemCount {
            get {
                return (Guide.IsTrialMode ? TrialItems : ItemList).Count;
            }
        }

        public static Item SelectNextItem() {
            var pool = Guide.IsTrialMode ? TrialItems : ItemList;
            // Picks a random key from the current pool and then looks up its item.
            var name = Utils.RandomSelection(pool.Keys);
            return pool[name];
        }

        public static List<string> GetAllItems() {
            // Returns a new list of every item name, trial-flagged or not, so callers can change
            // it freely.
            return new List<string>(ItemList.Keys);
        }

        public static Item GetItem(string itemName) {
            Item ret = null;
            // An unknown name returns null, while a null name makes TryGetValue throw
            // ArgumentNullException. Trial items are found here even outside trial mode.
            if (!ItemList.TryGetValue(itemName, out ret)) {
                return null;
            }
            return ret;
        }
    }
}
