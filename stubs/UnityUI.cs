// Stand-in for Unity's UI, event system and scene manager, and for TextMeshPro's label: they hold what the
// game's scripts set, so that the host can read the screen. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text;
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public float fillAmount = 1f;

		public void SetNativeSize()
		{
		}
	}

	public class InputField : MonoBehaviour
	{
		public string text;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		public GameObject currentSelectedGameObject;

		private void OnEnable()
		{
			current = this;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public class Scene
	{
		public string name;
		public bool isLoaded;
		internal List<GameObject> roots = new List<GameObject>();

		public GameObject[] GetRootGameObjects() => roots.ToArray();
	}

	public static class SceneManager
	{
		internal static List<Scene> scenes = new List<Scene>();
		public static Scene GetSceneByName(string name) => scenes.Find(s => s.name == name) ?? new Scene { name = name };

		public static bool SetActiveScene(Scene scene) => scene.isLoaded;

		// The host's part: a loaded scene, and the objects it holds.
		public static Scene CreateScene(string name)
		{
			var scene = new Scene { name = name, isLoaded = true };
			scenes.Add(scene);
			return scene;
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene) => scene.roots.Add(go);
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : MonoBehaviour
	{
		public string text;
	}
}
