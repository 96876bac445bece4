using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool per prefab name (the prefab from Resources). Items are known by instance, since the game
/// renames them; destroyed ones are dropped. GetItem activates (OnEnable), Abandon deactivates (OnDisable).
/// </summary>
public static class BMPool
{
	class Pool
	{
		public GameObject prefab;
		public List<GameObject> free = new List<GameObject>();
		public List<GameObject> used = new List<GameObject>();
	}

	static readonly Dictionary<string, Pool> pools = new Dictionary<string, Pool>();
	static readonly Dictionary<int, Pool> owners = new Dictionary<int, Pool>();

	static Pool Find(string poolName)
	{
		Pool pool;
		if (!pools.TryGetValue(poolName, out pool) || pool.prefab == null)
			pools[poolName] = pool = new Pool { prefab = Resources.Load<GameObject>(poolName) };
		pool.free.RemoveAll(go => go == null);
		pool.used.RemoveAll(go => go == null);
		return pool;
	}

	public static GameObject GetItem(string poolName, Transform parent)
	{
		Pool pool = Find(poolName);
		GameObject item;
		if (pool.free.Count > 0) {
			item = pool.free[pool.free.Count - 1];
			pool.free.RemoveAt(pool.free.Count - 1);
		} else {
			item = Object.Instantiate(pool.prefab);
			item.name = poolName;
			owners[item.GetInstanceID()] = pool;
		}
		pool.used.Add(item);
		item.transform.parent = parent;
		item.SetActive(true);
		return item;
	}

	public static T GetItem<T>(string poolName, Transform parent) where T : Component
	{
		return GetItem(poolName, parent).GetComponent<T>();
	}

	/// <summary>Puts a handed-out item back; anything else (dead, already abandoned, not pooled) is left alone.</summary>
	public static void Abandon(GameObject item)
	{
		Pool pool;
		if (item == null || !owners.TryGetValue(item.GetInstanceID(), out pool) || !pool.used.Remove(item)) return;
		item.SetActive(false);
		pool.free.Add(item);
	}

	public static List<GameObject> GetUsingItems(string poolName)
	{
		return Find(poolName).used;
	}
}
