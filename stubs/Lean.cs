// Stand-ins for the Lean Pool, Lean Localization and LeanTween plug-ins: pools that reuse despawned copies,
// phrases loaded from the project's phrase file, and tweens advanced by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
	public class LeanPool : MonoBehaviour
	{
		private static readonly Dictionary<GameObject, LeanPool> pools = new Dictionary<GameObject, LeanPool>();
		private static readonly Dictionary<GameObject, LeanPool> spawnedBy = new Dictionary<GameObject, LeanPool>();
		public GameObject Prefab;
		private readonly Stack<GameObject> despawned = new Stack<GameObject>();

		public GameObject FastSpawn(Vector3 position, Quaternion rotation, Transform parent = null)
		{
			GameObject clone = despawned.Count > 0 ? despawned.Pop() : Instantiate(Prefab, parent);
			clone.transform.parent = parent;
			clone.transform.position = position;
			clone.transform.localRotation = rotation;
			clone.SetActive(true);
			spawnedBy[clone] = this;
			return clone;
		}

		/// <summary>
		/// The delay is ignored and the clone goes inactive at once, whereas Lean Pool despawns it
		/// after that many seconds.
		/// </summary>
		public void FastDespawn(GameObject clone, float delay)
		{
			clone.SetActive(false);
			despawned.Push(clone);
		}

		public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
		{
			if (!pools.TryGetValue(prefab, out LeanPool pool) || !pool)
			{
				pool = pools[prefab] = new GameObject(prefab.name + " Pool").AddComponent<LeanPool>();
				pool.Prefab = prefab;
			}
			return pool.FastSpawn(position, rotation, parent);
		}

		public static void Despawn(GameObject clone, float delay) => spawnedBy[clone].FastDespawn(clone, delay);
	}
}

namespace Lean.Localization
{
	public static class LeanLocalization
	{
		public static Dictionary<string, string> phrases = new Dictionary<string, string>();

		public static string GetTranslationText(string name) => phrases.TryGetValue(name, out string text) ? text : null;
	}
}

public enum LeanTweenType
{
	easeInOutQuad
}

public class LTDescr
{
	internal GameObject target;
	internal Vector3 from;
	internal Vector3 to;
	internal float time;
	internal float passed;
	internal Action onComplete;

	public LTDescr setOnComplete(Action action)
	{
		onComplete = action;
		return this;
	}

	/// <summary>
	/// The ease is ignored, so moves here are linear, unlike LeanTween, which applies the chosen
	/// curve.
	/// </summary>
	public LTDescr setEase(LeanTweenType ease) => this;
}

public static class LeanTween
{
	private static List<LTDescr> tweens = new List<LTDescr>();
	private static Runner runner;

	private class Runner : MonoBehaviour
	{
		private void Update()
		{
			foreach (LTDescr tween in tweens.ToArray())
			{
				tween.passed += Time.deltaTime;
				float t = Math.Min(tween.passed / tween.time, 1f);
				if (tween.target)
				{
					tween.target.transform.position = tween.from + (tween.to - tween.from) * t;
				}
				if (t >= 1f)
				{
					tweens.Remove(tween);
					tween.onComplete?.Invoke();
				}
			}
		}
	}

	private static LTDescr Add(LTDescr tween)
	{
		if (!runner)
		{
			tweens.Clear();
			runner = new GameObject("~LeanTween").AddComponent<Runner>();
		}
		tweens.Add(tween);
		return tween;
	}

	public static LTDescr delayedCall(float delayTime, Action callback) => Add(new LTDescr { time = delayTime, onComplete = callback });

	public static LTDescr move(GameObject gameObject, Vector3 to, float time) => Add(new LTDescr { target = gameObject, from = gameObject.transform.position, to = to, time = time });
}
