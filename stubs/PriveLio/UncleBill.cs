// Stand-in for the maker's billing service (PriveLio.Store.UncleBill, PriveLio.StoreService): nothing is paid for and a purchase fails.
using System;
using UnityEngine;

namespace PriveLio.Store
{
	public class ShopItem
	{
		public string id;
	}

	public class UncleBill
	{
		// A paying user: never.
		public static bool IsRich { get; }

		public static ShopItem GetShopItemByID(string id)
		{
			return new ShopItem { id = id };
		}

		public static void OpenStore(string id, bool flag)
		{
			Debug.Log("UncleBill: open store page " + id);
		}
	}
}

namespace PriveLio
{
	public static class StoreService
	{
		public static void ProcessBuyItem(PriveLio.Store.ShopItem item, Action<bool> callback)
		{
			Debug.Log("StoreService: purchase of " + item.id + " failed (unpaid)");
			callback(false);
		}
	}
}
