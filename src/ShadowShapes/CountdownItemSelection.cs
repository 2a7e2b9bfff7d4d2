/*
 * Picks an answer item GameData has not marked used, then four distinct choices, and ensures the
 * answer appears among them exactly once.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace ShadowShapes {
	static class CountdownItemSelection {

		public static Item PopulateRandomItems(GameData gd, out Item[] choiceItems) {
			Item choiceAnswer = Items.SelectNextItem();

			while (gd.IsItemAlreadyUsed(choiceAnswer)) {
				choiceAnswer = Items.SelectNextItem();
			}

			choiceItems = new Item[4];
			Item cur;
			for (int i = 0; i < 4; i++) {
				if (choiceItems.Contains(cur = Items.SelectNextItem()))
					i--;
				else
					choiceItems[i] = cur;
			}

			for (int i = 0; i < 4; i++) {
				if (choiceItems[i] == choiceAnswer) 
					break;
				// No slot matched the answer, so it replaces a random one.
				if (i == 3) 
					choiceItems[Utils.Random.Next(4)] = choiceAnswer;
			}

			return choiceAnswer;
		}
	}
}
