/*
 * Drives the game's main menu: it owns the popup stack, the player profile and ranking labels, the
 * preview tank model, coin reward animations, kill missions, in-app purchase crediting and cloud
 * save/load. Awake and Start bring up the loading popup, wait for the map scene and prefab
 * preloading, then return to the main popup. Popups are opened and closed through OpenPopup and
 * ClosePopup, which also show or hide the ad banner and run main-screen checks each time the main
 * popup becomes current. Server calls go through ApiManager; their results are saved and then read
 * back for display. Player state lives in BTPlayerData.Intance and is saved after each change.
 */
using Firebase.Analytics;
using GooglePlayGames.BasicApi.SavedGame;
using Lean;
using Lean.Localization;
using Messages;
using NativeShareNamespace;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BTMainUI : MonoBehaviour
{
	public BTRankPanel worldRankList;

	public BTRankPanel localRankList;

	public GameObject CanvasObject;

	public GameDataObject gamedata;

	/// <summary>
	/// Popup objects addressed by index; OpenPopup(int) and the BTPOPUP overload index into this
	/// array, and indices 2, 3, 4, 5 and 11 are the ones that carry the ad banner.
	/// </summary>
	public GameObject[] popups;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; static methods such as RefreshRank reach the UI
	/// through it, so they need a live instance.
	/// </summary>
	public static BTMainUI Instance;

	public GameObject currentPopup;

	public GameObject purchaseLoadingPopup;

	/// <summary>
	/// The bottom entry is the main popup pushed in Awake; ClosePopup pops the top and reactivates
	/// whatever is under it.
	/// </summary>
	public Stack<GameObject> popupStack = new Stack<GameObject>();

	public TextMeshProUGUI ranking;

	public Text nickname;

	public Text nickname2;

	public TextMeshProUGUI bestKill;

	public TextMeshProUGUI bestKill2;

	public TextMeshProUGUI avgKill;

	public TextMeshProUGUI totalKill;

	public Image flag;

	public Image flag2;

	/// <summary>
	/// Flag sprites whose names are lowercase country codes; getCountry matches against these names
	/// and the resulting index is stored as PlayerFlag.
	/// </summary>
	public Sprite[] flagIcons;

	public TextMeshProUGUI result_bestKill;

	public TextMeshProUGUI result_currentlKill;

	public TextMeshProUGUI result_gold;

	public TextMeshProUGUI versionString;

	public InputField nicknameInput;

	public InputField nicknameInput2;

	public Transform tankRoot;

	public Transform tankRoot_popup;

	public Transform tankRootSpawn;

	public Transform tankRootSpawn_popup;

	public GameObject uiCamObject;

	public Sprite[] tankAtlas;

	public LeanPool view_model_pooler;

	public GameObject view_model;

	public LeanPool popup_view_model_pooler;

	public GameObject popup_view_model;

	public Transform tankShadow;

	public TextMeshProUGUI tankName;

	public TextMeshProUGUI tankDesc;

	/// <summary>
	/// UpdateTankInfo reads the first ten entries, one per level pip.
	/// </summary>
	public Image[] level_fg;

	public Animator tankPopupAnim;

	public Transform coinRoot;

	public Transform coinTarget;

	public GameObject coinPrefab;

	public GameObject newMark;

	public Light sceneLight;

	public GameObject BtnFreeGold;

	public TextMeshProUGUI addCoinText;

	public Animator addCoinAnim;

	/// <summary>
	/// Last rank record read back by RefreshRank; ProfileUpdate formats its two scores without
	/// refetching.
	/// </summary>
	private MYRANK lastMyRank = new MYRANK();

	/// <summary>
	/// Currency purchases confirmed while no purchase overlay was showing wait here until
	/// CheckPurchaseRestore credits them on the main popup.
	/// </summary>
	private Queue<Product> purchaseRestoreQueue = new Queue<Product>();

	/// <summary>
	/// Set to 0 in Awake, so the Firebase user property is reported as "A".
	/// </summary>
	public static int ABTYPE;

	public TextMeshProUGUI missionProgress;

	public Animator missionAnimator;

	public Animator missionGuageAnimator;

	public Image missionGuage;

	private void Awake()
	{
		// Turns off all Unity logging, so the Debug.Log calls in this class produce no output.
		Debug.unityLogger.logEnabled = false;
		Instance = this;
		Lorvoro.BannerManager.Instance.Init();
		getCountry();
		CanvasObject = gameObject;
		BTPlayerData.Intance.Init();
		popups[6].GetComponent<BTInventory>().Setup();
		// MAIN is pushed first so it stays at the bottom of the stack; Start's ClosePopup pops
		// LOADING and lands back on MAIN.
		OpenPopup(BTPOPUP.MAIN);
		OpenPopup(BTPOPUP.LOADING);
		tankRoot.gameObject.SetActive(false);
		tankRoot_popup.gameObject.SetActive(false);
		// Example: a 4:3 screen has aspect 1.333, so scale = min(0.75, 1.333) = 0.75; any screen
		// wider than 16:9 keeps scale 1.
		float aspect = (float)Screen.width / Screen.height;
		float targetAspect = 16f / 9f;
		float scale = 0f;
		if (aspect > targetAspect)
		{
			scale = 1f;
		}
		else
		{
			scale = Mathf.Min(aspect / targetAspect, targetAspect / aspect);
		}
		uiCamObject.transform.localScale = Vector3.one * scale;
		SoundManager.Instance.Init();
		// Stored sound settings default to 1 (on) when missing.
		SoundManager.Instance.EnableBGM = (BTPlayerData.Intance.GetProperty("bgm", 1).intValue == 1);
		SoundManager.Instance.EnableSFX = (BTPlayerData.Intance.GetProperty("sfx", 1).intValue == 1);
		SoundManager.Instance.PlayBGM(6);
		ABTYPE = 0;
		// The Firebase work after the dependency check is handed to LateUpdaterLastOrder instead
		// of running inside the task continuation.
		Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(delegate(Task<Firebase.DependencyStatus> task)
		{
			Firebase.DependencyStatus result = task.Result;
			if (result == Firebase.DependencyStatus.Available)
			{
				LateUpdaterLastOrder.AddAction(delegate
				{
					FirebaseAnalytics.SetUserProperty("AB_TYPE", (ABTYPE != 0) ? "B" : "A");
					// Messaging handlers are attached only when the "push" setting is 1, so with
					// push off no token is stored and no gift messages are taken.
					if (BTPlayerData.Intance.GetProperty("push", 1).intValue == 1)
					{
						Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
						Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
					}
				});
			}
			else
			{
				Debug.LogError($"Could not resolve all Firebase dependencies: {result}");
			}
		});
		BtnFreeGold.SetActive(false);
		FlurryInit();
		GpgsManager.Init();
		versionString.text = Application.version;
	}

	private void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
	{
		// Only messages carrying a "wjson" data entry become gifts; other messages are ignored.
		if (e.Message.Data != null && e.Message.Data.ContainsKey("wjson"))
		{
			LateUpdaterLastOrder.AddAction(delegate
			{
				// Any failure, such as malformed JSON or a non-numeric value, is swallowed and the
				// message produces no gift.
				try
				{
					string json = e.Message.Data["wjson"];
					FCMData fcmData = JsonUtility.FromJson<FCMData>(json);
					int count = int.Parse(fcmData.value);
					// Appends to the saved gift list; ClosePopup opens popup 19 on the main screen
					// while this list is non-empty.
					List<GIFTITEM> list = ApiManager.GiftLoad();
					list.Add(new GIFTITEM
					{
						name = fcmData.type,
						count = count
					});
					ApiManager.GiftSave(list);
				}
				catch
				{
				}
			});
		}
	}

	private void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs e)
	{
		BTPlayerData.Intance.SetProperty("fcmtoken", e.Token);
	}

	/// <summary>
	/// Coroutine that polls once per frame until the map scene is loaded and then until preloading
	/// reports ready, before building the tank preview.
	/// </summary>
	private IEnumerator Start()
	{
		GoogleMobileAdsDemoScript.AD_RequestInterstitial();
		GoogleMobileAdsDemoScript.AD_RequestRewardBasedVideo();
		Scene scene = SceneManager.GetSceneByName("map_Floor_01");
		while (!scene.isLoaded)
		{
			scene = SceneManager.GetSceneByName("map_Floor_01");
			yield return null;
		}
		FindSceneLight(scene);
		if (sceneLight)
		{
			// The map's directional light is switched off while the menu is showing; OnEnable does
			// the same on each reactivation.
			sceneLight.enabled = false;
		}
		ServerManager.ServerStart();
		Debug.Log("Setting active scene..");
		SceneManager.SetActiveScene(scene);
		// OnTankChange spawns from PrefabPreloader.preload_pooler, so it must wait for this flag.
		while (!PrefabPreloader.isPreloading)
		{
			yield return null;
		}
		Instance.OnTankChange();
		ShowTankPopup(false);
		// Pops the LOADING popup pushed in Awake.
		ClosePopup();
		CheckDailyReward();
		if (string.IsNullOrEmpty(BTPlayerData.Intance.PlayerNickName))
		{
			// Range's integer upper bound is exclusive, so names run from "Player000000" to
			// "Player499999".
			nicknameInput.text = "Player" + UnityEngine.Random.Range(0, 500000).ToString("D6");
			BTPlayerData.Intance.PlayerFlag = getCountry();
			BTPlayerData.Intance.PlayerNickName = nicknameInput.text;
			BTPlayerData.Save();
		}
		else if (BTPlayerData.Intance.ver < 2)
		{
			BTPlayerData.Intance.ver = 2;
			BTPlayerData.Intance.PlayerFlag = getCountry();
			BTPlayerData.Save();
		}
		ProfileUpdate();
	}

	public void FindSceneLight(Scene scene)
	{
		// Only root objects named exactly "Directional Light" are checked; the first match wins
		// and sceneLight stays null if none is found.
		sceneLight = null;
		GameObject[] rootGameObjects = scene.GetRootGameObjects();
		foreach (GameObject rootObject in rootGameObjects)
		{
			if (rootObject.name == "Directional Light")
			{
				sceneLight = rootObject.GetComponent<Light>();
				break;
			}
		}
	}

	private void OnEnable()
	{
		Lorvoro.BannerManager.Instance.GetNextBanner();
		localRankList.lastBanner = null;
		worldRankList.lastBanner = null;
		GoogleMobileAdsDemoScript.AD_RequestInterstitial();
		GoogleMobileAdsDemoScript.AD_RequestRewardBasedVideo();
		UpdateAPI();
		ProfileUpdate();
		if (sceneLight)
		{
			sceneLight.enabled = false;
		}
	}

	private static void UpdateRanking()
	{
		Debug.Log("Update ranking");
		string url = ApiManager.API_RANK;
		RequestData requestData = new RequestData();
		requestData.muid = BTPlayerData.Intance.muid;
		requestData.nation = BTPlayerData.Intance.PlayerFlag.ToString();
		requestData.platform = "G";
		// On failure the callback still calls RefreshRank, which redraws from the last saved
		// ranking data.
		ApiManager.Request(url, requestData, delegate(ResponseData response)
		{
			if (response.STATUS)
			{
				ApiManager.RankSave(response.RESDATA.USERRANK);
				ApiManager.RankSave(response.RESDATA.USERLOCALRANK, isWorldRanking: false);
				ApiManager.MyRankSave(response.RESDATA.MYRANK);
				ApiManager.GiftSave(response.RESDATA.gift);
			}
			RefreshRank();
		});
	}

	public static void RefreshRank()
	{
		Instance.worldRankList.InitData(ApiManager.RankLoad());
		Instance.localRankList.InitData(ApiManager.RankLoad(isWorldRanking: false));
		Instance.lastMyRank = ApiManager.MyRankLoad();
		// A score of 0 or less means unranked and is shown as "-", e.g. local 12 and world 0 give
		// "12 / -".
		string localRank = (Instance.lastMyRank.myranklocalscore > 0) ? Instance.lastMyRank.myranklocalscore.ToString() : "-";
		string worldRank = (Instance.lastMyRank.myrankscore > 0) ? Instance.lastMyRank.myrankscore.ToString() : "-";
		Instance.ranking.text = localRank + " / " + worldRank;
	}

	public void UpdateAPI()
	{
		// Without a server user id an account is created first; until it arrives the IAP payload
		// uses the device identifier.
		if (string.IsNullOrEmpty(BTPlayerData.Intance.muid))
		{
			CodelessIAPStoreListener.Instance.developerPayload = SystemInfo.deviceUniqueIdentifier;
			Debug.Log("Create Account");
			ApiManager.Request(ApiManager.API_CREATE, null, delegate(ResponseData response)
			{
				if (response.STATUS)
				{
					// Checked again inside the callback so a second create response cannot
					// overwrite an id already stored.
					if (string.IsNullOrEmpty(BTPlayerData.Intance.muid))
					{
						Debug.Log("Account created");
						BTPlayerData.Intance.muid = response.RESDATA.muid;
						BTPlayerData.Save();
						CodelessIAPStoreListener.Instance.developerPayload = BTPlayerData.Intance.muid;
						UpdateRanking();
					}
				}
				else
				{
					Debug.Log(response.RESDATA.error);
				}
			});
		}
		else
		{
			UpdateRanking();
			CodelessIAPStoreListener.Instance.developerPayload = BTPlayerData.Intance.muid;
		}
	}

	public void UserSet(int totalKill)
	{
		// Does nothing until an account id exists.
		if (!string.IsNullOrEmpty(BTPlayerData.Intance.muid))
		{
			Debug.Log("User Set");
			string url = ApiManager.API_SET;
			RequestData requestData = new RequestData();
			requestData.muid = BTPlayerData.Intance.muid;
			requestData.nation = BTPlayerData.Intance.PlayerFlag.ToString();
			requestData.platform = "G";
			requestData.userkey = BTPlayerData.Intance.muid;
			requestData.nickname = BTPlayerData.Intance.PlayerNickName;
			requestData.todayscore = totalKill.ToString();
			requestData.tankskin = BTPlayerData.Intance.GetByTankUID(BTPlayerData.Intance.currentSelectedTank).tankID;
			// The whole player data object is serialized and sent alongside the score.
			requestData.userdata = JsonUtility.ToJson(BTPlayerData.Intance);
			ApiManager.Request(url, requestData, delegate(ResponseData response)
			{
				if (response.STATUS)
				{
					Debug.Log("User Set OK");
				}
				else
				{
					Debug.Log("User Set FALSE");
				}
			});
		}
	}

	public void ProfileUpdate()
	{
		// Example: 7 kills over 4 rounds shows "1.75"; zero kills or zero rounds shows "0".
		if (BTPlayerData.Intance.TotalKill == 0 || BTPlayerData.Intance.TotalRound == 0)
		{
			avgKill.text = "0";
		}
		else
		{
			avgKill.text = ((float)BTPlayerData.Intance.TotalKill / BTPlayerData.Intance.TotalRound).ToString("F2");
		}
		totalKill.text = BTPlayerData.Intance.TotalKill.ToString();
		bestKill2.text = bestKill.text = BTPlayerData.Intance.BestKill.ToString();
		nickname2.text = nicknameInput2.text = nickname.text = BTPlayerData.Intance.PlayerNickName;
		// PlayerFlag is used directly as an index into flagIcons.
		flag2.sprite = flag.sprite = flagIcons[BTPlayerData.Intance.PlayerFlag];
		flag2.SetNativeSize();
		flag.SetNativeSize();
		string localRank = (Instance.lastMyRank.myranklocalscore > 0) ? Instance.lastMyRank.myranklocalscore.ToString() : "-";
		string worldRank = (Instance.lastMyRank.myrankscore > 0) ? Instance.lastMyRank.myrankscore.ToString() : "-";
		ranking.text = localRank + " / " + worldRank;
	}

	public void ResultUpdate(int killCount, int tanklevel)
	{
		// Kills also add to the mission counter read by CheckKillMission and OnMissionClear.
		BTProperty property = BTPlayerData.Intance.GetProperty("KILLMISSIONCOUNT");
		property.intValue += killCount;
		BTPlayerData.Intance.TotalRound++;
		BTPlayerData.Intance.TotalKill += killCount;
		result_bestKill.text = BTPlayerData.Intance.BestKill.ToString();
		result_currentlKill.text = killCount.ToString();
		// Example: tank level 3 with 5 kills pays (3 + 5) * 2 = 16 coins.
		int gold = (tanklevel + killCount) * 2;
		BTPlayerData.Intance.Coin += gold;
		BTPlayerData.Save();
		result_gold.text = gold.ToString();
	}

	/// <summary>
	/// Commits the first nickname field and closes its popup; ChangeNickName2 does the same for the
	/// second field without closing anything.
	/// </summary>
	public void ChangeNickName()
	{
		string text = nicknameInput.text;
		if (string.IsNullOrEmpty(text))
		{
			text = "Player" + UnityEngine.Random.Range(0, 500000).ToString("D6");
		}
		nicknameInput2.text = nickname.text = BTPlayerData.Intance.PlayerNickName = text;
		BTPlayerData.Save();
		Instance.ProfileUpdate();
		ClosePopup();
	}

	public void ChangeNickName2()
	{
		string text = nicknameInput2.text;
		if (string.IsNullOrEmpty(text))
		{
			text = "Player" + UnityEngine.Random.Range(0, 500000).ToString("D6");
		}
		nicknameInput.text = nickname.text = BTPlayerData.Intance.PlayerNickName = text;
		BTPlayerData.Save();
		Instance.ProfileUpdate();
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// Reopening the popup that is already current does nothing and pushes nothing; otherwise the
	/// old popup is hidden, its banner hidden if it had one, and the new one is pushed.
	/// </summary>
	public void OpenPopup(int popup)
	{
		if (currentPopup != popups[popup])
		{
			if (currentPopup != null)
			{
				currentPopup.SetActive(false);
				if (currentPopup == popups[5])
				{
					GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: false);
				}
				else if (currentPopup == popups[4])
				{
					GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: false);
				}
				else if (currentPopup == popups[2])
				{
					GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: false);
				}
				else if (currentPopup == popups[3])
				{
					GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: false);
				}
				else if (currentPopup == popups[11])
				{
					GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: false);
				}
			}
			currentPopup = popups[popup];
			currentPopup.SetActive(true);
			popupStack.Push(currentPopup);
			UpdateTankPos();
			// Becoming current on the main popup refreshes the new-item mark and the kill mission
			// display.
			if (popup == 0)
			{
				newMark.SetActive(BTPlayerData.Intance.inventory.FindIndex((BTInventoryData p) => p.isNew) != -1);
				CheckKillMission();
			}
			else if (popup == 5)
			{
				GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: true);
			}
			else if (popup == 4)
			{
				GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: true);
			}
			else if (popup == 2)
			{
				GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: true);
			}
			else if (popup == 3)
			{
				GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: true);
			}
			else if (popup == 11)
			{
				GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: true);
			}
		}
	}

	public GameObject OpenPopup(BTPOPUP popup)
	{
		OpenPopup((int)popup);
		return currentPopup;
	}

	/// <summary>
	/// The popup underneath is activated before the closed one is deactivated, and banner
	/// visibility is set for both in that order.
	/// </summary>
	public void ClosePopup()
	{
		GameObject closedPopup = currentPopup;
		popupStack.Pop();
		currentPopup = popupStack.Peek();
		currentPopup.SetActive(true);
		if (currentPopup == popups[5])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: true);
		}
		else if (currentPopup == popups[4])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: true);
		}
		else if (currentPopup == popups[2])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: true);
		}
		else if (currentPopup == popups[3])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: true);
		}
		else if (currentPopup == popups[11])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: true);
		}
		else if (currentPopup == popups[0])
		{
			newMark.SetActive(BTPlayerData.Intance.inventory.FindIndex((BTInventoryData p) => p.isNew) != -1);
			CheckKillMission();
		}
		closedPopup.SetActive(false);
		if (closedPopup == popups[17])
		{
			newMark.SetActive(BTPlayerData.Intance.inventory.FindIndex((BTInventoryData p) => p.isNew) != -1);
		}
		else if (closedPopup == popups[5])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: false);
		}
		else if (closedPopup == popups[4])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: false);
		}
		else if (closedPopup == popups[2])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: false);
		}
		else if (closedPopup == popups[3])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: false);
			// Leaving popup 3 back to the main popup shows an interstitial, but only when not
			// connecting and once the kill mission number has reached 3.
			if (currentPopup == popups[0] && !TankClient3.instance.isConnecting)
			{
				BTProperty property = BTPlayerData.Intance.GetProperty("KILLMISSION", 1);
				if (property.intValue >= 3)
				{
					GoogleMobileAdsDemoScript.AD_ShowInterstitial();
				}
			}
		}
		else if (closedPopup == popups[11])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(isShow: false);
		}
		UpdateTankPos();
		// Back on the main popup, pending gifts open popup 19 and queued purchases are credited.
		if (currentPopup == popups[0])
		{
			List<GIFTITEM> list = ApiManager.GiftLoad();
			if (list.Count > 0)
			{
				OpenPopup(19);
			}
			CheckPurchaseRestore();
		}
	}

	public void OpenUpgradePopup()
	{
		string currentSelectedTank = BTPlayerData.Intance.currentSelectedTank;
		// The upgrade inventory is prepared for the selected tank before the popup is shown.
		popups[7].GetComponent<BTInventory>().Setup(currentSelectedTank);
		OpenPopup(BTPOPUP.UPGRADE);
	}

	public void BuyCoin(Product product)
	{
		// The payout quantity is truncated to an int before being added to the raw coin field.
		double quantity = product.definition.payout.quantity;
		BTPlayerData.Intance._coin += (int)quantity;
		BTPlayerData.Save();
		GetCoinMainScreen((int)quantity, 10, CanvasObject.transform.position);
	}

	public void BuyCoinBtn(int coin)
	{
		BTPlayerData.Intance._coin += coin;
		BTPlayerData.Save();
		Vector3 position = Vector3.zero;
		// Coins fly from the pressed UI element when one is selected, otherwise from the origin.
		if (EventSystem.current && EventSystem.current.currentSelectedGameObject)
		{
			position = EventSystem.current.currentSelectedGameObject.transform.position;
		}
		GetCoinMainScreen(coin, 10, position);
	}

	public void UpdateTankPos()
	{
	}

	public void OnTankChange()
	{
		if (view_model != null)
		{
			// The old model goes back to its own pooler before view_model_pooler is replaced by
			// the new tank's pooler.
			view_model_pooler.FastDespawn(view_model, 0f);
		}
		BTInventoryData tank = BTPlayerData.Intance.GetByTankUID(BTPlayerData.Intance.currentSelectedTank);
		view_model_pooler = PrefabPreloader.preload_pooler[tank.tankID];
		view_model = view_model_pooler.FastSpawn(Vector3.zero, Quaternion.identity, tankRootSpawn);
		view_model.transform.localPosition = Vector3.zero;
		TankUpgradeSet2 component = view_model.GetComponent<TankUpgradeSet2>();
		component.isPreview = true;
		// Levels are 1-based while upgrade sets are 0-based.
		component.changeSet(tank.tankLevel - 1);
		component.turretTransform.localRotation = Quaternion.identity;
		UpdateTankInfo(tank);
		UpdateTankPos();
		// Shadow size grows linearly with level: level 1 gives 0.4, level 50 gives (1 + 4) * 0.4 =
		// 2.0.
		tankShadow.localScale = ((tank.tankLevel - 1) / 49f * 4f + 1f) * Vector3.one * 0.4f;
	}

	public void OnTankChangePopup(BTInventoryData targetTank)
	{
		if (popup_view_model != null)
		{
			popup_view_model_pooler.FastDespawn(popup_view_model, 0f);
		}
		BTInventoryData tank = BTPlayerData.Intance.GetByTankUID(targetTank.uid);
		popup_view_model_pooler = PrefabPreloader.preload_pooler[tank.tankID];
		popup_view_model = popup_view_model_pooler.FastSpawn(Vector3.zero, Quaternion.identity, tankRootSpawn_popup);
		TankUpgradeSet2 component = popup_view_model.GetComponent<TankUpgradeSet2>();
		component.isPreview = true;
		component.changeSet(tank.tankLevel - 1);
		component.turretTransform.localRotation = Quaternion.identity;
		ShowTankPopup(isShow: true);
		tankShadow.localScale = ((tank.tankLevel - 1) / 49f * 4f + 1f) * Vector3.one * 0.4f;
	}

	/// <summary>
	/// Shows either the main preview root or the popup preview root, never both.
	/// </summary>
	public void ShowTankPopup(bool isShow)
	{
		tankRoot.gameObject.SetActive(!isShow);
		tankRoot_popup.gameObject.SetActive(isShow);
		// On hiding the popup, the shared shadow and the main model are reset to the selected
		// tank, since the popup preview changed the shadow.
		if (!isShow)
		{
			BTInventoryData tank = BTPlayerData.Intance.GetByTankUID(BTPlayerData.Intance.currentSelectedTank);
			view_model.GetComponent<TankUpgradeSet2>().changeSet(tank.tankLevel - 1);
			tankShadow.localScale = ((tank.tankLevel - 1) / 49f * 4f + 1f) * Vector3.one * 0.4f;
		}
	}

	private void Update()
	{
		// Escape is ignored while the purchase overlay is up; on the main popup it opens the exit
		// popup and on popups[9] it does nothing.
		if (Input.GetKeyDown(KeyCode.Escape) && !purchaseLoadingPopup.activeInHierarchy)
		{
			if (currentPopup == popups[0])
			{
				OpenPopup(BTPOPUP.EXIT);
				return;
			}
			if (currentPopup == popups[9])
			{
				return;
			}
			if (currentPopup == popups[1])
			{
				// Escape on popups[1] commits the nickname, which also closes it.
				ChangeNickName();
			}
			else
			{
				ClosePopup();
			}
		}
		// Every 180th frame, while online on the main popup with the button hidden, the button is
		// shown once a rewarded video is loaded.
		if (Application.internetReachability != NetworkReachability.NotReachable && !BtnFreeGold.activeInHierarchy && currentPopup == popups[0] && Time.frameCount % 180 == 0)
		{
			if (GoogleMobileAdsDemoScript.AD_IsRewardBasedLoaded())
			{
				if (!BtnFreeGold.activeInHierarchy)
				{
					BtnFreeGold.SetActive(true);
				}
			}
			else if (BtnFreeGold.activeInHierarchy)
			{
				BtnFreeGold.SetActive(false);
			}
		}
	}

	public void OnViewAdFreeGold()
	{
		if (GoogleMobileAdsDemoScript.AD_IsRewardBasedLoaded())
		{
			BtnFreeGold.SetActive(false);
			// The reward callback is set before the video is shown; the amount comes from the
			// FREE_GOLD game setting.
			GoogleMobileAdsDemoScript.OnRewardComplete = delegate
			{
				BuyCoinBtn(gamedata.data.gameSetting.GetData("FREE_GOLD"));
			};
			GoogleMobileAdsDemoScript.AD_ShowRewardBasedVideo();
		}
	}

	public void Quit()
	{
		// Player data is saved before the application quits.
		BTPlayerData.Save();
		Application.Quit();
	}

	public void UpdateTankInfo(BTInventoryData tank)
	{
		TGDataCommon.TankData tankRecord = Instance.gamedata.GetTankRecord(tank.tankID);
		// The name is prefixed with a sprite tag by tank type: 2 gives "D", 3 gives "S", anything
		// else "A".
		string text = "<sprite name=\"A\">";
		if (tankRecord.tank_type == 2)
		{
			text = "<sprite name=\"D\">";
		}
		else if (tankRecord.tank_type == 3)
		{
			text = "<sprite name=\"S\">";
		}
		tankName.text = text + tankRecord.displayName;
		if (tankDesc)
		{
			tankDesc.text = "Lv." + tank.tankLevel;
		}
		// Lights one pip per level, e.g. level 4 enables the first four of the ten pips.
		for (int i = 0; i < 10; i++)
		{
			level_fg[i].enabled = (tank.tankLevel > i);
		}
	}

	public void GetCoinMainScreen(int reward, int coinCount, Vector2 center)
	{
		// The origin is converted into coinRoot's local space so coins spawn relative to that
		// parent.
		center = coinRoot.InverseTransformPoint(center);
		Vector3 DesPos = coinTarget.position;
		for (int i = 0; i < coinCount; i++)
		{
			// Each coin keeps its own index copy; only coin 0 updates the "+reward" text and
			// triggers the add-coin animation.
			int pi = i;
			LeanTween.delayedCall(UnityEngine.Random.Range(0.2f, 0.5f), (Action)delegate
			{
				bool coinUpdate = false;
				if (pi == 0)
				{
					coinUpdate = true;
				}
				// Each coin starts at a random point within 100 units of the origin after a random
				// 0.2 to 0.5 second delay.
				CoinFly(reward, (Vector3)(UnityEngine.Random.insideUnitCircle * 100f) + (Vector3)center, DesPos, coinRoot, coinUpdate);
			});
		}
	}

	public void CoinFly(int reward, Vector3 startPos, Vector3 desPos, Transform parent, bool coinUpdate)
	{
		GameObject coin = LeanPool.Spawn(coinPrefab, startPos, Quaternion.identity, parent);
		Vector3 particlePos = desPos;
		// The arrival effect is placed 10 units nearer on z than the coin target.
		particlePos.z -= 10f;
		if (coinUpdate)
		{
			addCoinText.text = "+" + reward;
		}
		// On arrival the coin returns to the pool and the displayed coin total is refreshed, so
		// the count catches up as coins land.
		LeanTween.move(coin, desPos, 0.5f).setOnComplete((Action)delegate
		{
			LeanPool.Despawn(coin, 0f);
			BTPlayerData.Intance.CoinUpdate();
			SoundManager.Instance.PlaySFX(16);
			PrefabPreloader.preload_pooler["coin_effect"].FastSpawn(particlePos, Quaternion.identity);
			if (coinUpdate)
			{
				addCoinAnim.SetTrigger("action");
			}
		}).setEase(LeanTweenType.easeInOutQuad);
	}

	public void CheckDailyReward()
	{
		BTProperty property = BTPlayerData.Intance.GetProperty("lastDailyRewardDate");
		if (property == null)
		{
			property = BTPlayerData.Intance.SetProperty("lastDailyRewardDate", "0");
		}
		// The date is stored as the string form of DateTime.ToBinary; the default "0" decodes to
		// DateTime.MinValue, so a new player always gets the popup.
		DateTime lastRewardDate = DateTime.FromBinary(Convert.ToInt64(property.stringValue));
		if (lastRewardDate == DateTime.Today)
		{
			return;
		}
		// A reward claimed yesterday keeps the streak; any larger gap resets dailyRewardTime to 0.
		// This method does not write the stored date itself.
		if (lastRewardDate.AddDays(1.0) != DateTime.Today)
		{
			BTPlayerData.Intance.SetProperty("dailyRewardTime", 0);
		}
		OpenPopup(BTPOPUP.DAILYREWARD);
		if (BTPlayerData.Intance.GetProperty("push", 1).intValue == 1)
		{
			SetLocalPush();
		}
	}

	public static void SetLocalPush()
	{
		// Pending notifications are cleared first so repeated calls do not stack reminders.
		LocalPush.LocalNotification.ClearNotifications();
		// Picks 1 or 2; the first notification uses that message and the second uses the other
		// one.
		int pick = UnityEngine.Random.Range(1, 3);
		string firstMessage = pick.ToString("D2");
		LocalPush.LocalNotification.SendNotification(1, 86400000L, LeanLocalization.GetTranslationText("TITLE"), LeanLocalization.GetTranslationText("PUSH_" + firstMessage), new Color32(47, 119, 237, byte.MaxValue), true, true, true, "app_icon");
		string secondMessage = (pick == 1) ? "02" : "01";
		LocalPush.LocalNotification.SendNotification(2, 259200000L, LeanLocalization.GetTranslationText("TITLE"), LeanLocalization.GetTranslationText("PUSH_" + secondMessage), new Color32(47, 119, 237, byte.MaxValue), true, true, true, "app_icon");
	}

	public void CheckPurchaseRestore()
	{
		// The count is taken first so the loop dequeues exactly the products present now.
		int count = purchaseRestoreQueue.Count;
		for (int i = 0; i < count; i++)
		{
			Product p = purchaseRestoreQueue.Dequeue();
			// Credits are spaced half a second apart: 0.5, 1.0, 1.5 seconds and so on.
			LeanTween.delayedCall(0.5f * (i + 1), (Action)delegate
			{
				BuyCoin(p);
			});
		}
	}

	public void OnPurchaseComplete(PurchaseEventArgs e)
	{
		string marketDiv = "ETC";
		if (Application.platform == RuntimePlatform.Android)
		{
			marketDiv = "AND";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			marketDiv = "APL";
		}
		string payNo = e.purchasedProduct.transactionID;
		string orderNo = e.purchasedProduct.transactionID;
		string accountUid = SystemInfo.deviceUniqueIdentifier;
		PaymentData message = new PaymentData
		{
			user_uid = BTPlayerData.Intance.muid,
			product_uid = e.purchasedProduct.definition.id,
			market_div = marketDiv,
			market_payno = payNo,
			market_orderno = orderNo,
			market_productid = e.purchasedProduct.definition.storeSpecificId,
			service_userid = accountUid,
			platform = "G",
			price = Convert.ToDouble(e.purchasedProduct.metadata.localizedPrice).ToString(),
			currency = e.purchasedProduct.metadata.isoCurrencyCode,
			pay_data = e.purchasedProduct.receipt
		};
		ApiManager.Request(ApiManager.API_PAYMENT, message, delegate(ResponseData response)
		{
			// Whether the overlay was up tells an interactive purchase apart from one arriving
			// without it; the latter is queued instead of credited immediately.
			bool wasLoading = purchaseLoadingPopup.activeInHierarchy;
			SetPurchaseLoading(isShow: false);
			if (response.STATUS)
			{
				// The pending purchase is confirmed whenever the server reports success, whatever
				// the response code.
				CodelessIAPStoreListener.Instance.StoreController.ConfirmPendingPurchase(e.purchasedProduct);
				if (response.CODE == 200)
				{
					if (e.purchasedProduct.definition.payout.type == PayoutType.Currency)
					{
						if (!wasLoading)
						{
							purchaseRestoreQueue.Enqueue(e.purchasedProduct);
						}
						else
						{
							BuyCoin(e.purchasedProduct);
						}
					}
				}
				else if (response.CODE == 288 && wasLoading)
				{
					OnPurchaseFailue(e.purchasedProduct, PurchaseFailureReason.Unknown);
				}
			}
			else if (wasLoading)
			{
				OnPurchaseFailue(e.purchasedProduct, PurchaseFailureReason.Unknown);
			}
		});
	}

	public void OnPurchaseFailue(Product p, PurchaseFailureReason reason)
	{
		SetPurchaseLoading(isShow: false);
		// A user cancel closes the overlay silently; any other reason shows the failure popup.
		if (reason != PurchaseFailureReason.UserCancelled)
		{
			OpenPopup(BTPOPUP.PURCHASE_FAIL);
		}
	}

	public void SetPurchaseLoading(bool isShow)
	{
		purchaseLoadingPopup.SetActive(isShow);
		// On banner popups the banner is hidden while the overlay shows and restored when it
		// closes.
		if (currentPopup == popups[2] || currentPopup == popups[4] || currentPopup == popups[3] || currentPopup == popups[11] || currentPopup == popups[5])
		{
			GoogleMobileAdsDemoScript.AD_ShowBanner(!isShow);
		}
	}

	public void OnFeedBack()
	{
		string to = "help@mail.example";
		string subject = MyEscapeURL("[Battle tank] Contact us");
		// The body carries version, user id, device model and OS under a separator line.
		string body = MyEscapeURL(LeanLocalization.GetTranslationText("CS_03") + "\n\n\n\n\n________________\nPlease Do Not Modify This\n\nVersion: \t" + Application.version + "\nUserID: \t" + BTPlayerData.Intance.muid + "\nModel: \t" + SystemInfo.deviceModel + "\nOS: \t" + SystemInfo.operatingSystem);
		Application.OpenURL("mailto:" + to + "?subject=" + subject + "&body=" + body);
	}

	private string MyEscapeURL(string url)
	{
		// EscapeURL turns spaces into '+', which are replaced with %20 so mail clients show
		// spaces.
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	/// <summary>
	/// Returns the flagIcons index for the device's country code, or 0 when the Android call fails,
	/// returns nothing or matches no flag name.
	/// </summary>
	public int getCountry()
	{
		string text = string.Empty;
		try
		{
			AndroidJavaClass helperClass = new AndroidJavaClass("net.lorvoro.wnhelper.LorvoroHelper");
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			text = helperClass.CallStatic<string>("GetCountryZipCode", activity);
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
		}
		if (string.IsNullOrEmpty(text))
		{
			return 0;
		}
		// Lowercased to match the sprite names, e.g. "KR" becomes "kr".
		text = text.ToLower();
		int count = flagIcons.Length;
		int result = 0;
		for (int i = 0; i < count; i++)
		{
			if (flagIcons[i].name == text)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	public void FlurryInit()
	{
		// Failures, for example when not running on Android, are only logged.
		try
		{
			AndroidJavaClass helperClass = new AndroidJavaClass("net.lorvoro.wnhelper.LorvoroHelper");
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			helperClass.CallStatic("FlurryInit", activity, "YOUR_FLURRY_API_KEY", Application.version);
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
		}
	}

	public void OnShare()
	{
		// Picks RELEASE_01 to RELEASE_03 as the share text.
		int pick = UnityEngine.Random.Range(1, 4);
		string text = LeanLocalization.GetTranslationText("RELEASE_" + pick.ToString("D2"));
		text += "\nhttps://play.google.com/store/apps/details?id=com.obsadex.wnbattletank";
		new NativeShare().SetSubject("Battle Tank").SetText(text).Share();
	}

	public void CloudSave()
	{
		// The purchase overlay doubles as a busy indicator; both callbacks are set before SaveGame
		// and both hide it.
		SetPurchaseLoading(isShow: true);
		GpgsManager.OnSaveWorkFail = delegate
		{
			OpenPopup(BTPOPUP.SAVELOAD_FAIL);
			SetPurchaseLoading(isShow: false);
		};
		GpgsManager.OnSaveWorkSuccess = delegate
		{
			OpenPopup(BTPOPUP.SAVE_COMPLETE);
			SetPurchaseLoading(isShow: false);
		};
		GpgsManager.SaveGame();
	}

	public void CloudLoad()
	{
		SetPurchaseLoading(isShow: true);
		// Null metadata means nothing to load and shows the failure popup; otherwise the user
		// confirms in the load-check popup.
		GpgsManager.OnLoadCheck = delegate(ISavedGameMetadata game)
		{
			if (game != null)
			{
				GameObject loadCheckPopup = OpenPopup(BTPOPUP.LOAD_CHECK);
				BTCommonPopup component = loadCheckPopup.GetComponent<BTCommonPopup>();
				component.onYes = delegate
				{
					// The overlay stays up after Yes; it is hidden later by the load result
					// callbacks.
					GpgsManager.LoadGame(game);
					ClosePopup();
				};
				component.onNo = delegate
				{
					ClosePopup();
					SetPurchaseLoading(isShow: false);
				};
			}
			else
			{
				OpenPopup(BTPOPUP.SAVELOAD_FAIL);
				SetPurchaseLoading(isShow: false);
			}
		};
		// Loading reports its result through the same OnSaveWork callbacks used by saving, so
		// these are replaced here.
		GpgsManager.OnSaveWorkFail = delegate
		{
			OpenPopup(BTPOPUP.SAVELOAD_FAIL);
			SetPurchaseLoading(isShow: false);
		};
		GpgsManager.OnSaveWorkSuccess = delegate(byte[] data, ISavedGameMetadata game)
		{
			// Data failing CheckData is discarded, though the overlay is still hidden.
			if (BTPlayerData.CheckData(data))
			{
				BTPlayerData.Load(data);
				BTPlayerData.Save();
				// After loading, the inventory, account, profile and coin display are rebuilt from
				// the new data.
				popups[6].GetComponent<BTInventory>().Setup();
				OpenPopup(BTPOPUP.LOAD_COMPLETE);
				UpdateAPI();
				ProfileUpdate();
				BTPlayerData.Intance.CoinUpdate();
			}
			SetPurchaseLoading(isShow: false);
		};
		GpgsManager.LoadGame();
	}

	public void MoreGame()
	{
		Application.OpenURL("https://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID");
	}

	public void CheckKillMission()
	{
		BTProperty missionNumber = BTPlayerData.Intance.GetProperty("KILLMISSION", 1);
		BTProperty killCount = BTPlayerData.Intance.GetProperty("KILLMISSIONCOUNT");
		// Target kills: mission 1 needs 1, missions 2 to 20 need (n - 1) * 5, e.g. mission 5 needs
		// 20, and later missions need 100.
		int target = 100;
		if (missionNumber.intValue == 1)
		{
			target = 1;
		}
		else if (missionNumber.intValue < 21)
		{
			target = (missionNumber.intValue - 1) * 5;
		}
		// Example: 3 kills toward a target of 5 shows "3/5" and fills the gauge to 0.6.
		missionProgress.text = Mathf.Min(killCount.intValue, target) + "/" + target;
		missionGuage.fillAmount = (float)Mathf.Min(killCount.intValue, target) / target;
		if (killCount.intValue >= target)
		{
			missionAnimator.SetTrigger("open");
			missionGuageAnimator.SetTrigger("open");
		}
		else
		{
			missionAnimator.SetTrigger("close");
			missionGuageAnimator.SetTrigger("close");
		}
	}

	/// <summary>
	/// Claims the mission reward only when the counter has reached the same target CheckKillMission
	/// uses; otherwise does nothing.
	/// </summary>
	public void OnMissionClear()
	{
		BTProperty missionNumber = BTPlayerData.Intance.GetProperty("KILLMISSION", 1);
		BTProperty killCount = BTPlayerData.Intance.GetProperty("KILLMISSIONCOUNT");
		int target = 100;
		if (missionNumber.intValue == 1)
		{
			target = 1;
		}
		else if (missionNumber.intValue < 21)
		{
			target = (missionNumber.intValue - 1) * 5;
		}
		if (killCount.intValue >= target)
		{
			// Reward is n * 100 + 100 for missions below 21, e.g. mission 4 pays 500, and 2200
			// afterwards.
			int targetGold = 2200;
			if (missionNumber.intValue < 21)
			{
				targetGold = missionNumber.intValue * 100 + 100;
			}
			// The mission number is advanced and the counter reset before the popup opens, so the
			// callbacks below see the new number.
			missionNumber.intValue++;
			killCount.intValue = 0;
			BTPlayerData.Intance._coin += targetGold;
			BTPlayerData.Save();
			GameObject missionRewardPopup = OpenPopup(BTPOPUP.MISSION_REWARD);
			BTCommonPopup component = missionRewardPopup.GetComponent<BTCommonPopup>();
			component.mainText.text = targetGold.ToString();
			component.onYes = (component.onNo = delegate
			{
				// A value of 3 here means mission 2 was just cleared; that path closes the reward
				// popup and offers the rate popup instead.
				if (missionNumber.intValue == 3)
				{
					ClosePopup();
					BTCommonPopup ratePopup = OpenPopup(BTPOPUP.RATE_POPUP).GetComponent<BTCommonPopup>();
					ratePopup.onYes = delegate
					{
						Application.OpenURL("market://details?id=com.obsadex.wnbattletank");
						ClosePopup();
					};
					ratePopup.onNo = delegate
					{
						ClosePopup();
					};
					ratePopup.onClose2 = delegate
					{
						// On that path the coin flight and mission refresh run when the rate popup
						// closes.
						GetCoinMainScreen(targetGold, 10, missionRewardPopup.transform.position);
						CheckKillMission();
					};
				}
				else
				{
					ClosePopup();
				}
			});
			component.onClose2 = delegate
			{
				// Skipped on the rate-popup path so the coins and mission refresh are not run
				// twice.
				if (missionNumber.intValue != 3)
				{
					GetCoinMainScreen(targetGold, 10, missionRewardPopup.transform.position);
					CheckKillMission();
				}
			};
		}
	}
}
