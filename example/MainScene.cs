/*
 * Builds the main-menu scene in code and steps it frame by frame. The constructor resets the
 * engine and loads Phrases.json and GameData.json from a Data folder beside the executable. It
 * hands inactive templates, a coin effect and one model per tank in the game data, to a
 * PrefabPreloader. It then wires BTMainUI's fields to new objects under the canvas. RunUntil and
 * Frames drive Engine.Frame, and OpenPopup and Loaded read the resulting UI state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// What Unity would load from the main-menu scene and its assets, wired as the scene wires it.
public class MainScene
{
	public static readonly string[] FlagCodes = { "us", "kr", "jp", "de", "fr", "gb", "br", "cn" };

	public BTMainUI ui;

	public TextMeshProUGUI coinLabel;

	private readonly GameObject canvas;

	public MainScene()
	{
		// Marks every earlier object destroyed and empties the engine's object, coroutine and
		// scene lists, so each MainScene starts from nothing.
		Engine.Reset();
		canvas = new GameObject("Canvas");
		string dataFolder = Path.Combine(AppContext.BaseDirectory, "Data");
		LeanLocalization.phrases = JsonUtility.FromJson<Dictionary<string, string>>(File.ReadAllText(Path.Combine(dataFolder, "Phrases.json")));
		SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
		// The clips only carry names, bgm0 to bgm6 and sfx0 to sfx16, so these counts bound the
		// indexes PlayBGM and PlaySFX can be given.
		sound.bgmClips = Blanks<AudioClip>("bgm", 7);
		sound.sfxClips = Blanks<AudioClip>("sfx", 17);
		new GameObject("LateUpdater").AddComponent<LateUpdaterLastOrder>();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		Scene map = SceneManager.CreateScene("map_Floor_01");
		SceneManager.MoveGameObjectToScene(new GameObject("Directional Light").AddComponent<Light>().gameObject, map);
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		List<GameObject> prefabList = new List<GameObject> { Add<Transform>("coin_effect", prefabs.transform).gameObject };
		// Kept inactive while wiring, so BTMainUI and the popup components get no Awake or
		// OnEnable before every field below is set.
		canvas.SetActive(false);
		ui = canvas.AddComponent<BTMainUI>();
		ui.gamedata = new GameDataObject { data = JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(dataFolder, "GameData.json"))) };
		foreach (TGDataCommon.TankData tank in ui.gamedata.data.tanks)
		{
			TankUpgradeSet2 model = Add<TankUpgradeSet2>(tank.tankID, prefabs.transform);
			model.turretTransform = Add<Transform>("Turret", model.transform);
			model.partSets = Enumerable.Range(0, 3).Select(i => Add<Transform>("Set" + i, model.transform).gameObject).ToArray();
			prefabList.Add(model.gameObject);
		}
		GameObject preloader = new GameObject("Preloader");
		// Inactive until prefabs is assigned, because PrefabPreloader reads it in Awake, which
		// runs as soon as the component is added to an active object.
		preloader.SetActive(false);
		preloader.AddComponent<PrefabPreloader>().prefabs = prefabList.ToArray();
		preloader.SetActive(true);
		ui.coinPrefab = Add<Transform>("coin", prefabs.transform).gameObject;
		ui.popups = Enumerable.Range(0, 21).Select(i => Add<Transform>("Popup" + i).gameObject).ToArray();
		Array.ForEach(ui.popups, p => p.SetActive(false));
		foreach (int i in new[] { 6, 7 })
		{
			ui.popups[i].AddComponent<BTInventory>().label = Add<TextMeshProUGUI>("List", ui.popups[i].transform);
		}
		foreach (int i in new[] { 15, 18, 20 })
		{
			ui.popups[i].AddComponent<BTCommonPopup>().mainText = Add<TextMeshProUGUI>("Text", ui.popups[i].transform);
		}
		ui.worldRankList = Add<BTRankPanel>("WorldRank");
		ui.worldRankList.label = Add<TextMeshProUGUI>("List", ui.worldRankList.transform);
		ui.localRankList = Add<BTRankPanel>("LocalRank");
		ui.localRankList.label = Add<TextMeshProUGUI>("List", ui.localRankList.transform);
		// Each public BTMainUI field whose declared type is exactly one of these six gets its own
		// child object named after the field; for Transform that object's own transform is stored.
		foreach (FieldInfo field in typeof(BTMainUI).GetFields())
		{
			if (new[] { typeof(TextMeshProUGUI), typeof(Text), typeof(Image), typeof(InputField), typeof(Animator), typeof(Transform) }.Contains(field.FieldType))
			{
				field.SetValue(ui, Add(field.FieldType, field.Name));
			}
		}
		ui.tankRootSpawn.parent = ui.tankRoot;
		ui.tankRootSpawn_popup.parent = ui.tankRoot_popup;
		ui.coinTarget.position = new Vector3(800f, 500f, 0f);
		ui.level_fg = Enumerable.Range(0, 10).Select(i => Add<Image>("Level" + i)).ToArray();
		ui.flagIcons = FlagCodes.Select(code => new Sprite { name = code }).ToArray();
		ui.purchaseLoadingPopup = Add<Transform>("PurchaseLoading").gameObject;
		ui.purchaseLoadingPopup.SetActive(false);
		ui.uiCamObject = Add<Transform>("UICamera").gameObject;
		ui.newMark = Add<Transform>("NewMark").gameObject;
		ui.BtnFreeGold = Add<Transform>("BtnFreeGold").gameObject;
		coinLabel = Add<TextMeshProUGUI>("Coin");
		BTPlayerData.OnCoinUpdate += coin => coinLabel.text = coin.ToString();
		canvas.SetActive(true);
	}

	private T Add<T>(string name, Transform parent = null) where T : Component
	{
		return (T)Add(typeof(T), name, parent);
	}

	/// <summary>
	/// Objects go under the canvas unless a parent is given; asking for Transform returns the
	/// object's existing transform, since every GameObject already has one.
	/// </summary>
	private Component Add(Type type, string name, Transform parent = null)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.parent = parent ?? canvas.transform;
		return (type == typeof(Transform)) ? gameObject.transform : gameObject.AddComponent(type);
	}

	private static T[] Blanks<T>(string name, int count) where T : UnityEngine.Object, new()
	{
		return Enumerable.Range(0, count).Select(i => new T { name = name + i }).ToArray();
	}

	// Runs frames until the condition holds; false when it never did.
	public bool RunUntil(Func<bool> condition, int maxFrames = 5000)
	{
		// The condition is checked before each frame, so one already true runs no frame; the 1 ms
		// sleep gives background requests time to finish and queue their callbacks.
		for (int i = 0; i < maxFrames && !condition(); i++)
		{
			Engine.Frame();
			System.Threading.Thread.Sleep(1);
		}
		return condition();
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
		}
	}

	/// <summary>
	/// Yields the cast of -1 when currentPopup is none of the popups.
	/// </summary>
	public BTPOPUP OpenPopup => (BTPOPUP)Array.IndexOf(ui.popups, ui.currentPopup);

	/// <summary>
	/// The rank label counts as loaded once any text is set, even an empty one, which
	/// BTRankPanel.InitData writes for an empty list.
	/// </summary>
	public bool Loaded => ui.currentPopup != ui.popups[(int)BTPOPUP.LOADING] && ui.worldRankList.label.text != null;
}
