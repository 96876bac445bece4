using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace PriveLio
{
	public class InventoryItem
	{
		public string id;
		public bool consumable;
		public int count;
	}

	/// <summary>
	/// Items by id, kept in PlayerPrefs under "WALLET". Every change is written to PlayerPrefs at
	/// once, so a Gain or Use that no Save follows is still written by the next PlayerPrefs.Save.
	/// Purchases that are restored by id (adfree, beginner, the costumes) are not consumable.
	/// </summary>
	public class Wallet
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static Action<InventoryItem, int> itemChangedCallback;

		public static List<InventoryItem> inventory {
			get { return JsonSerializer.Deserialize<List<InventoryItem>>(PlayerPrefs.GetString("WALLET", "[]"), options); }
		}

		public static int GetItemCount(string id)
		{
			InventoryItem item = inventory.Find(i => i.id == id);
			return item == null ? 0 : item.count;
		}

		public static void Gain(string id, int count = 1, string reason = null)
		{
			Change(id, count);
		}

		public static void Use(string id, int count = 1)
		{
			Change(id, -count);
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}

		static void Change(string id, int count)
		{
			List<InventoryItem> items = inventory;
			InventoryItem item = items.Find(i => i.id == id);
			if (item == null) {
				item = new InventoryItem { id = id, consumable = !(id == "adfree" || id == "beginner" || id.StartsWith("costume")) };
				items.Add(item);
			}
			item.count += count;
			PlayerPrefs.SetString("WALLET", JsonSerializer.Serialize(items, options));
			if (itemChangedCallback != null) itemChangedCallback(item, item.count);
		}
	}
}
