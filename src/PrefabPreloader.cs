/*
 * Awake clears the static preload_pooler, then creates one child LeanPool per prefab keyed by
 * prefab name, so a repeated name keeps the last pool. isPreloading turns true only once all pools
 * exist.
 */
using System.Collections.Generic;
using Lean;
using UnityEngine;

public class PrefabPreloader : MonoBehaviour
{
	public static Dictionary<string, LeanPool> preload_pooler = new Dictionary<string, LeanPool>();

	public static bool isPreloading;

	public GameObject[] prefabs;

	private void Awake()
	{
		isPreloading = false;
		preload_pooler.Clear();
		foreach (GameObject prefab in prefabs)
		{
			LeanPool pool = new GameObject(prefab.name + " Pool").AddComponent<LeanPool>();
			pool.transform.parent = transform;
			pool.Prefab = prefab;
			preload_pooler[prefab.name] = pool;
		}
		isPreloading = true;
	}
}
