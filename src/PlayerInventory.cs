/*
 * Keeps the list of items the player carries, seeded in Start from the saved inventory when
 * GameStats.stats exists. Item names are underscore-separated segments. Lookups by name compare
 * the second segment, with the third appended when there are more than two, against the lowercased
 * query. PickupItem first lets CheckForAdditiveItems merge a counted item into a matching held
 * one; otherwise it appends the item. Taking or merging marks the consumed names as Used in the
 * save.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInventory : MonoBehaviour
{
	public List<GameStats.InventoryItem> inventory = new List<GameStats.InventoryItem>();
	private void Start()
	{
		if (GameStats.stats)
		{
			// The List constructor builds a new list, so later Add and RemoveAt calls change only
			// this component's copy, not the collection GetInventory returned.
			inventory = new List<GameStats.InventoryItem>(GameStats.stats.save.GetInventory());
		}
	}
	private tk2dSprite[] GetItemSprites()
	{
		tk2dSprite[] sprites = new tk2dAnimatedSprite[inventory.Count];
		
		for(int i = 0; i < inventory.Count; i++)
		{
			tk2dSprite mySprite = new tk2dSprite();
			// These names are split on '-': the first part is a Resources path to a prefab
			// carrying a sprite collection, the second a sprite name inside it.
			string[] split = inventory[i].name.Split('-');
			GameObject sprite = (GameObject)Resources.Load(split[0]);
			tk2dSpriteCollectionData data = sprite.GetComponent<tk2dSpriteCollectionData>();
			mySprite.SetSprite(data, data.GetSpriteIdByName(split[1]));
			sprites[i] = mySprite;
		}
		return sprites;
	}

	public bool TakeItem(string itemName)
	{
		itemName = itemName.ToLower();
		for (int i = 0; i < inventory.Count; i++)
		{
			// Example: a held "A_Dwarf_Key" becomes "DwarfKey", which matches the query "DWARFKEY"
			// once both sides are lowercased; a fourth segment would be ignored.
			string[] split = inventory[i].name.Split('_');
			if (split.Length > 2)
			{
				split[1] += split[2];
			}
			if (split[1].ToLower() == itemName)
			{
				GameStats.stats.save.SetItem(inventory[i].name, Item.ItemState.Used);
				// Only the first match is removed, and the method returns at once, so the index
				// shift from RemoveAt never affects the loop.
				inventory.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
	
	public bool CheckItem(string itemName)
	{
		itemName = itemName.ToLower();
		for (int i = 0; i < inventory.Count; i++)
		{
			// Uses the same matching as TakeItem but leaves the list and the save untouched.
			string[] split = inventory[i].name.Split('_');
			if (split.Length > 2)
			{
				split[1] += split[2];
			}
			if (split[1].ToLower() == itemName)
			{
				return true;
			}
		}
		return false;
	}

	public void PickupItem(Item item, ref string newName)
	{
		// newName is written only on the merge path; a plain pickup leaves the caller's string as
		// it was.
		if (!CheckForAdditiveItems(item, ref newName))
		{
			string[] split = item.SaveName.Split('_');
			// Example: "A_B_C_D" is stored as "A_B_C".
			if (split.Length > 3)
			{
				inventory.Add(new GameStats.InventoryItem(split[0] + "_" + split[1] + "_" + split[2], item.MyState));
			}
			else
			{
				inventory.Add(new GameStats.InventoryItem(item.SaveName, item.MyState));
			}
		}
	}

	public bool CheckForAdditiveItems(Item item, ref string newItemName)
	{
		// A merge needs at least three segments on both names, equal second segments
		// (case-sensitive) and an integer third segment on the held item. The held count rises by
		// one, whatever the picked-up item's own third segment holds. Example: picking up
		// "X_Key_1" while holding "Y_Key_3" marks both names Used and adds "Y_Key_4" as PickedUp.
		string[] myMame = item.SaveName.Split('_');
		if (myMame.Length < 3)
		{
			return false;
		}
		for (int i = inventory.Count - 1; i > -1; i--)
		{
			string[] checkName = inventory[i].name.Split('_');
			if (checkName.Length < 3)
			{
				continue;
			}
			if (myMame[1] == checkName[1])
			{
				int val = 0;
				if (int.TryParse(checkName[2], out val))
				{
					GameStats.stats.save.SetItem(item.SaveName, Item.ItemState.Used);
					GameStats.stats.save.SetItem(inventory[i].name, Item.ItemState.Used);
					
					val++;
					string newName = checkName[0] + "_" + checkName[1] + "_" + val.ToString();
					newItemName = newName;
					
					// The method returns right after this RemoveAt, so the backward loop never
					// reads a shifted index.
					inventory.RemoveAt(i);
					inventory.Add(new GameStats.InventoryItem(newName, Item.ItemState.PickedUp));
					
					GameStats.stats.save.CheckItem(newName);
					GameStats.stats.save.SetItem(newName, Item.ItemState.PickedUp);
					
					// Reaching this count also consumes the first "Gen2Core2_Decree" in the save
					// and the list, and raises a map notification when a MapManager is tagged.
					if (newName == "Gen2Core2_DwarfKey_7")
					{
						GameObject map = GameObject.FindGameObjectWithTag("MapManager");

						GameStats.stats.save.SetItem("Gen2Core2_Decree", Item.ItemState.Used);
						for (int d = 0; d < inventory.Count; d++)
						{
							if (inventory[d].name == "Gen2Core2_Decree")
							{
								inventory.RemoveAt(d);
								break;
							}
						}
						if (map)
						{
							MapManager mapManager = map.GetComponent<MapManager>();
							mapManager.SetNotificationsIcons(new string[]{"Gen2Core2_SnowWhite"}, true);
						}
					}
					return true;
				}				
			}
		}
		return false;
	}
}
