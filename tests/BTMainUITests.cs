/*
 * Runs xunit tests of BTMainUI against a MainScene that each test drives frame by frame, and
 * against one GameServer on a free local port that all tests share through static fields. The
 * constructor points ApiManager at that server, resets its gifts, clears PlayerPrefs, builds a new
 * scene and waits for it to load, so each test starts as a new player. Tests either call the UI's
 * handlers directly or press keys. They then assert at once, or wait with Until for effects that
 * land on later frames or after a server round trip. Parallel runs are turned off for the assembly
 * because the server, the player singleton, PlayerPrefs and the stub ad, store and cloud classes
 * are static state that every test touches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Firebase.Messaging;
using LocalPush;
using Messages;
using NativeShareNamespace;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BTMainUITests
{
	/// <summary>
	/// The port is picked once per run, so the server's users, paid transactions and request log
	/// carry over from one test to the next.
	/// </summary>
	private static readonly int port = Program.FreePort();
	private static readonly GameServer server = new GameServer(port);
	private MainScene scene;
	private BTMainUI ui;

	/// <summary>
	/// This reads the singleton on every access rather than caching it, so a test always sees the
	/// current BTPlayerData.Intance.
	/// </summary>
	private static BTPlayerData Player => BTPlayerData.Intance;

	public BTMainUITests()
	{
		// The address is set before the scene is built, so the scene's first API calls reach the
		// shared server. Tests that need failing calls later point it at another free port.
		ApiManager.serverAddress = "http://127.0.0.1:" + port;
		// Gifts are the only server state reset between tests.
		server.gifts = new List<GIFTITEM>();
		PlayerPrefs.DeleteAll();
		scene = new MainScene();
		ui = scene.ui;
		// RunUntil returns whether the condition came true; asserting it makes a scene that never
		// loads fail here.
		Assert.True(scene.RunUntil(() => scene.Loaded));
	}

	/// <summary>
	/// Fails the test if the condition never holds. Server answers and GpgsManager callbacks arrive
	/// only on later frames, so checks on them must wait through this.
	/// </summary>
	private void Until(Func<bool> condition) => Assert.True(scene.RunUntil(condition));

	/// <summary>
	/// One frame runs after the press, so the key is handled before the test's next assert.
	/// </summary>
	private void Press(KeyCode key)
	{
		Input.Press(key);
		scene.Frames(1);
	}

	/// <summary>
	/// Builds a product with a currency payout of 1000 under the given transaction ID. Reusing an
	/// ID makes the shared server answer CODE 288, already paid.
	/// </summary>
	private static Product Product(string transaction) => new Product { transactionID = transaction, receipt = "receipt", definition = { id = "coin_1000", payout = { type = PayoutType.Currency, quantity = 1000 } } };

	[Fact]
	public void StartShowsMainScreenOfNewPlayer()
	{
		// A new player lands with the daily reward popup open, and it is the top of popupStack as
		// popups[0].
		Assert.Equal(BTPOPUP.DAILYREWARD, scene.OpenPopup);
		Assert.Equal(ui.popups[0], ui.popupStack.Last());
		Assert.Matches("^Player\\d{6}$", ui.nickname.text);
		Assert.Equal("<sprite name=\"A\">Panther", ui.tankName.text);
		Assert.Equal("Lv.1", ui.tankDesc.text);
		Assert.Equal("Panther Lv.1\n", ui.popups[6].GetComponent<BTInventory>().label.text);
		Assert.False(ui.sceneLight.enabled);
		// Besides the screen, starting also starts the battle server, plays bgm6 and saves the
		// generated nickname at once.
		Assert.True(ServerManager.isStarted);
		Assert.Equal("bgm6", SoundManager.Instance.bgmSource.clip.name);
		Assert.Contains(ui.nickname.text, PlayerPrefs.GetString("BTPlayerData"));
	}

	[Fact]
	public void AccountAndRankingComeFromServer()
	{
		// The muid from the server's create call is saved with the player. The ranking label holds
		// two positions separated by " / ".
		Assert.Contains(Player.muid, PlayerPrefs.GetString("BTPlayerData"));
		Assert.Matches("^\\d+ / \\d+$", ui.ranking.text);
		// A gift added on the server reaches ApiManager's local gift store only after the next
		// UpdateAPI round trip.
		server.gifts.Add(new GIFTITEM { name = "gold", count = 5 });
		ui.UpdateAPI();
		Until(() => ApiManager.GiftLoad().Count == 1);
	}

	[Fact]
	public void FailedApiCallLeavesScreenAsItWas()
	{
		// No server listens on the new port. The callback still gets a response with STATUS false
		// and an error text, and the ranking label is unchanged five frames after the answer.
		ApiManager.serverAddress = "http://127.0.0.1:" + Program.FreePort();
		string ranking = ui.ranking.text;
		ResponseData response = null;
		ApiManager.Request(ApiManager.API_RANK, new RequestData(), r => response = r);
		ui.UpdateAPI();
		Until(() => response != null);
		scene.Frames(5);
		Assert.False(response.STATUS);
		Assert.NotEmpty(response.RESDATA.error);
		Assert.Equal(ranking, ui.ranking.text);
	}

	[Fact]
	public void SentScoreShowsInNextRanking()
	{
		ui.UserSet(7777);
		// The wait matches this player's muid, so set requests that earlier tests left in the
		// shared log do not count.
		Until(() => server.requests.Any(r => r.StartsWith("set") && r.Contains(Player.muid)));
		ui.UpdateAPI();
		// The server sorts all users by score alone and filters the local list by nation. With
		// 7777 expected at the head of both lists, the positions read 1 / 1.
		Until(() => ui.worldRankList.label.text.StartsWith("1. " + Player.PlayerNickName + " 7777"));
		Assert.StartsWith("1. " + Player.PlayerNickName + " 7777", ui.localRankList.label.text);
		Assert.StartsWith("1 / 1", ui.ranking.text);
	}

	[Fact]
	public void RoundResultCountsKillsAndPaysGold()
	{
		Player.BestKill = 9;
		// With BestKill at 9, a round of 3 kills keeps best kill at 9. It adds one round, 3 kills
		// and 3 mission kills, and pays 10 gold.
		ui.ResultUpdate(3, 2);
		Assert.Equal(new[] { 1, 3, 3, 10 }, new[] { Player.TotalRound, Player.TotalKill, Player.GetProperty("KILLMISSIONCOUNT").intValue, Player.Coin });
		Assert.Equal(new[] { "10", "9", "3" }, new[] { ui.result_gold.text, ui.result_bestKill.text, ui.result_currentlKill.text });
	}

	[Fact]
	public void ProfileShowsAverageFlagAndRanks()
	{
		// Average kill is shown with two decimals: 5 kills over 2 rounds gives 2.50. Flag 1 picks
		// the kr sprite, and zero rounds gives a plain "0".
		Player.TotalKill = 5;
		Player.TotalRound = 2;
		Player.PlayerFlag = 1;
		ui.ProfileUpdate();
		Assert.Equal(new[] { "2.50", "5", "kr" }, new[] { ui.avgKill.text, ui.totalKill.text, ui.flag2.sprite.name });
		Player.TotalRound = 0;
		ui.ProfileUpdate();
		Assert.Equal("0", ui.avgKill.text);
	}

	[Fact]
	public void NicknameChangesEverywhere()
	{
		// Popup 1 is the nickname popup. ChangeNickName copies its input to three labels and
		// closes back to the daily reward popup beneath.
		ui.OpenPopup(1);
		ui.nicknameInput.text = "Ace";
		ui.ChangeNickName();
		Assert.Equal(new[] { "Ace", "Ace", "Ace" }, new[] { ui.nickname.text, ui.nickname2.text, ui.nicknameInput2.text });
		Assert.Equal(BTPOPUP.DAILYREWARD, scene.OpenPopup);
		// An empty second input makes ChangeNickName2 generate a new Player-plus-six-digits name,
		// which is saved at once.
		ui.nicknameInput2.text = "";
		ui.ChangeNickName2();
		Assert.Matches("^Player\\d{6}$", ui.nicknameInput.text);
		Assert.Contains(ui.nicknameInput.text, PlayerPrefs.GetString("BTPlayerData"));
	}

	[Fact]
	public void EscapeFollowsThePopup()
	{
		// Escape closes the top popup, from daily reward to main, and on main it opens the exit
		// popup. The loading popup ignores Escape.
		Press(KeyCode.Escape);
		Assert.Equal(BTPOPUP.MAIN, scene.OpenPopup);
		Press(KeyCode.Escape);
		Assert.Equal(BTPOPUP.EXIT, scene.OpenPopup);
		ui.OpenPopup(BTPOPUP.LOADING);
		Press(KeyCode.Escape);
		Assert.Equal(BTPOPUP.LOADING, scene.OpenPopup);
		// Escape on the nickname popup applies the typed name as it closes, which leaves the
		// loading popup beneath on top.
		ui.OpenPopup(1);
		ui.nicknameInput.text = "Neo";
		Press(KeyCode.Escape);
		Assert.Equal(new[] { "Neo", "LOADING" }, new[] { ui.nickname.text, scene.OpenPopup.ToString() });
	}

	[Fact]
	public void PopupsShowBannerGiftsAndInterstitial()
	{
		ui.ClosePopup();
		// Popup 2 shows the banner while it is open and hides it on close.
		ui.OpenPopup(2);
		Assert.True(GoogleMobileAdsDemoScript.isBannerShown);
		ui.ClosePopup();
		Assert.False(GoogleMobileAdsDemoScript.isBannerShown);
		// With mission 3 reached and a gift stored, closing popup 3 shows exactly one
		// interstitial, counted by the stub only when one was loaded, and makes popups[19]
		// current.
		Player.GetProperty("KILLMISSION", 1).intValue = 3;
		ApiManager.GiftSave(new List<GIFTITEM> { new GIFTITEM { name = "gold", count = 1 } });
		int shown = GoogleMobileAdsDemoScript.interstitialsShown;
		ui.OpenPopup(3);
		ui.ClosePopup();
		Assert.Equal(shown + 1, GoogleMobileAdsDemoScript.interstitialsShown);
		Assert.Equal(ui.popups[19], ui.currentPopup);
	}

	[Fact]
	public void TankPreviewShowsSelectedAndPopupTank()
	{
		// Inventory entry d, tank_d01 at level 2, becomes the selected tank. The preview then
		// shows Bulwark with sprite D and Lv.2, and lights level_fg up to index 1. Only the second
		// of the three part sets is active, on a model under tankRootSpawn.
		var tank = new BTInventoryData { uid = "d", tankID = "tank_d01", tankLevel = 2 };
		Player.inventory.Add(tank);
		Player.currentSelectedTank = "d";
		ui.OnTankChange();
		Assert.Equal(new[] { "<sprite name=\"D\">Bulwark", "Lv.2" }, new[] { ui.tankName.text, ui.tankDesc.text });
		Assert.True(ui.level_fg[1].enabled && !ui.level_fg[2].enabled);
		TankUpgradeSet2 model = ui.view_model.GetComponent<TankUpgradeSet2>();
		Assert.Equal(new[] { false, true, false }, model.partSets.Select(p => p.activeSelf));
		Assert.Equal(ui.tankRootSpawn, ui.view_model.transform.parent);
		// The upgrade popup swaps the preview: tankRoot is hidden and tankRoot_popup shows a model
		// named after the tank ID. ShowTankPopup(false) brings the main preview back.
		ui.OpenUpgradePopup();
		Assert.Equal(new[] { false, true }, new[] { ui.tankRoot.gameObject.activeSelf, ui.tankRoot_popup.gameObject.activeSelf });
		Assert.Equal("tank_d01", ui.popup_view_model.name);
		ui.ShowTankPopup(false);
		Assert.True(ui.tankRoot.gameObject.activeSelf);
	}

	[Fact]
	public void CoinsFlyToCounter()
	{
		// The 50 coins are saved at once, but the counter label reaches 50 only over later frames,
		// hence the wait.
		ui.BuyCoinBtn(50);
		Assert.Contains("\"_coin\":50", PlayerPrefs.GetString("BTPlayerData"));
		Until(() => scene.coinLabel.text == "50");
		Assert.Equal("+50", ui.addCoinText.text);
		Assert.Equal("sfx16", SoundManager.Instance.sfxSource.lastOneShot.name);
	}

	[Fact]
	public void RewardedAdGivesFreeGold()
	{
		ui.ClosePopup();
		// The stub's rewarded video calls OnRewardComplete synchronously, so the 100 coins and the
		// hidden button can be checked right after OnViewAdFreeGold.
		Until(() => ui.BtnFreeGold.activeSelf);
		ui.OnViewAdFreeGold();
		Assert.Equal(100, Player.Coin);
		Assert.False(ui.BtnFreeGold.activeSelf);
	}

	[Fact]
	public void PurchaseAnswersPayFailOrQueue()
	{
		// A new transaction is paid once and adds 1000 coins. The same ID again gets CODE 288 from
		// the shared server and ends in the purchase fail popup.
		string transaction = Guid.NewGuid().ToString();
		ui.SetPurchaseLoading(true);
		ui.OnPurchaseComplete(new PurchaseEventArgs { purchasedProduct = Product(transaction) });
		Until(() => Player.Coin == 1000);
		ui.SetPurchaseLoading(true);
		ui.OnPurchaseComplete(new PurchaseEventArgs { purchasedProduct = Product(transaction) });
		Until(() => scene.OpenPopup == BTPOPUP.PURCHASE_FAIL);
		ui.ClosePopup();
		// A user cancel leaves the popup stack as it was.
		ui.OnPurchaseFailue(null, PurchaseFailureReason.UserCancelled);
		Assert.Equal(BTPOPUP.DAILYREWARD, scene.OpenPopup);
		List<Product> confirmed = CodelessIAPStoreListener.Instance.StoreController.confirmed;
		int count = confirmed.Count;
		// A purchase completed without SetPurchaseLoading(true) is confirmed to the store. Its
		// coins are still not added 60 frames later while the daily reward popup is open, and
		// arrive only after it closes.
		ui.OnPurchaseComplete(new PurchaseEventArgs { purchasedProduct = Product(Guid.NewGuid().ToString()) });
		Until(() => confirmed.Count > count);
		scene.Frames(60);
		Assert.Equal(1000, Player.Coin);
		ui.ClosePopup();
		Until(() => Player.Coin == 2000);
		// With the server unreachable, a purchase also ends in the fail popup.
		ApiManager.serverAddress = "http://127.0.0.1:" + Program.FreePort();
		ui.SetPurchaseLoading(true);
		ui.OnPurchaseComplete(new PurchaseEventArgs { purchasedProduct = Product("x") });
		Until(() => scene.OpenPopup == BTPOPUP.PURCHASE_FAIL);
	}

	[Fact]
	public void DailyRewardKeepsOrResetsStreak()
	{
		ui.ClosePopup();
		// lastDailyRewardDate holds a DateTime.ToBinary string. A claim dated today opens no
		// popup.
		Player.SetProperty("dailyRewardTime", 4);
		Player.SetProperty("lastDailyRewardDate", DateTime.Today.ToBinary().ToString());
		ui.CheckDailyReward();
		Assert.Equal(BTPOPUP.MAIN, scene.OpenPopup);
		// A claim dated yesterday keeps the count of 4, opens the daily popup, and schedules local
		// notifications one day (86400000 ms) and three days (259200000 ms) ahead.
		Player.SetProperty("lastDailyRewardDate", DateTime.Today.AddDays(-1).ToBinary().ToString());
		ui.CheckDailyReward();
		Assert.Equal(new[] { 4, 86400000, 259200000 }, new[] { Player.GetProperty("dailyRewardTime").intValue, (int)LocalNotification.scheduled[0].delayMs, (int)LocalNotification.scheduled[1].delayMs });
		Assert.Equal(BTPOPUP.DAILYREWARD, scene.OpenPopup);
		// A claim dated two days ago resets the count to 0.
		Player.SetProperty("lastDailyRewardDate", DateTime.Today.AddDays(-2).ToBinary().ToString());
		ui.CheckDailyReward();
		Assert.Equal(0, Player.GetProperty("dailyRewardTime").intValue);
	}

	[Theory]
	[InlineData(1, 1, 200)]
	[InlineData(5, 20, 600)]
	[InlineData(25, 100, 2200)]
	public void KillMissionTargetAndReward(int mission, int target, int reward)
	{
		// Each row gives the mission, its kill target, and the coins expected from a start of
		// zero: for example, mission 5 needs 20 kills and pays 600.
		Player.GetProperty("KILLMISSION", 1).intValue = mission;
		Player.GetProperty("KILLMISSIONCOUNT").intValue = target - 1;
		ui.CheckKillMission();
		Assert.Equal(target - 1 + "/" + target, ui.missionProgress.text);
		// One kill short, clearing does nothing. Above the target, clearing moves to the next
		// mission and resets the count to 0, dropping the extra kill.
		ui.OnMissionClear();
		Assert.Equal(BTPOPUP.DAILYREWARD, scene.OpenPopup);
		Player.GetProperty("KILLMISSIONCOUNT").intValue = target + 1;
		ui.OnMissionClear();
		Assert.Equal(new[] { mission + 1, 0, reward }, new[] { Player.GetProperty("KILLMISSION").intValue, Player.GetProperty("KILLMISSIONCOUNT").intValue, Player._coin });
		ui.currentPopup.GetComponent<BTCommonPopup>().OnYes();
		Assert.Equal(BTPOPUP.DAILYREWARD, scene.OpenPopup);
		Until(() => scene.coinLabel.text == reward.ToString());
	}

	[Fact]
	public void MissionThreeAsksForRating()
	{
		Player.GetProperty("KILLMISSION", 1).intValue = 2;
		Player.GetProperty("KILLMISSIONCOUNT").intValue = 5;
		ui.OnMissionClear();
		ui.currentPopup.GetComponent<BTCommonPopup>().OnNo();
		Assert.Equal(BTPOPUP.RATE_POPUP, scene.OpenPopup);
		ui.currentPopup.GetComponent<BTCommonPopup>().OnYes();
		Assert.StartsWith("market://", Application.lastOpenedURL);
		Until(() => scene.coinLabel.text == "300");
	}

	[Fact]
	public void CloudSaveAndLoad()
	{
		// With the slot empty, loading fails. Every GpgsManager answer comes a frame later, hence
		// each wait.
		GpgsManager.cloudSlot = null;
		ui.CloudLoad();
		Until(() => scene.OpenPopup == BTPOPUP.SAVELOAD_FAIL);
		Player._coin = 500;
		ui.CloudSave();
		Until(() => scene.OpenPopup == BTPOPUP.SAVE_COMPLETE);
		Player._coin = 0;
		ui.CloudLoad();
		Until(() => scene.OpenPopup == BTPOPUP.LOAD_CHECK);
		// No on the load check returns to the save complete popup left beneath. Yes restores the
		// saved 500 coins and leaves the loading overlay hidden.
		ui.currentPopup.GetComponent<BTCommonPopup>().OnNo();
		Assert.Equal(BTPOPUP.SAVE_COMPLETE, scene.OpenPopup);
		ui.CloudLoad();
		Until(() => scene.OpenPopup == BTPOPUP.LOAD_CHECK);
		ui.currentPopup.GetComponent<BTCommonPopup>().OnYes();
		Until(() => scene.OpenPopup == BTPOPUP.LOAD_COMPLETE);
		Assert.Equal(500, Player.Coin);
		Assert.False(ui.purchaseLoadingPopup.activeSelf);
	}

	[Fact]
	public void PushKeepsTokenAndAddsGifts()
	{
		// The token is kept as the fcmtoken property. A wjson message with type and value becomes
		// a gift of that name and count. Text that is not JSON adds nothing, so only gold 30
		// remains.
		FirebaseMessaging.Deliver("token-1");
		Assert.Equal("token-1", Player.GetProperty("fcmtoken").stringValue);
		FirebaseMessaging.Deliver(new Dictionary<string, string> { { "wjson", "{\"type\":\"gold\",\"value\":\"30\"}" } });
		FirebaseMessaging.Deliver(new Dictionary<string, string> { { "wjson", "{not json" } });
		scene.Frames(2);
		Assert.Equal("gold 30", string.Join(",", ApiManager.GiftLoad().Select(g => g.name + " " + g.count)));
	}

	[Fact]
	public void ContactShareMoreGamesAndQuit()
	{
		// The feedback link carries an escaped subject and the player's muid. The share text must
		// match one of three phrases and end with the store ID.
		ui.OnFeedBack();
		Assert.StartsWith("mailto:help@mail.example?subject=%5BBattle%20tank%5D", Application.lastOpenedURL);
		Assert.Contains(Uri.EscapeDataString(Player.muid), Application.lastOpenedURL);
		ui.OnShare();
		Assert.Matches("^Battle Tank|Join me|Can you beat", NativeShare.lastShared.text);
		Assert.EndsWith("id=com.obsadex.wnbattletank", NativeShare.lastShared.text);
		ui.MoreGame();
		Assert.Contains("/store/apps/dev", Application.lastOpenedURL);
		Player.TotalRound = 42;
		// Quit also saves the player data, so TotalRound 42 is in PlayerPrefs.
		ui.Quit();
		Assert.True(Application.isQuitting);
		Assert.Contains("\"TotalRound\":42", PlayerPrefs.GetString("BTPlayerData"));
	}

	[Fact]
	public void CountryPicksFlag()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// getCountry reads CultureInfo.CurrentCulture: ko-KR gives 1 and sv-SE gives 0. The
			// finally block restores the culture for later tests.
			CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
			CultureInfo.CurrentCulture.ClearCachedData();
			Assert.Equal(1, ui.getCountry());
			CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
			CultureInfo.CurrentCulture.ClearCachedData();
			Assert.Equal(0, ui.getCountry());
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void PlayerDataRules()
	{
		// GetProperty with a default creates the property once, holding 7 as both int and string.
		// Later calls without a default return that same object.
		BTProperty property = Player.GetProperty("missing", 7);
		Assert.Equal(new object[] { 7, "7" }, new object[] { property.intValue, property.stringValue });
		Assert.Same(property, Player.GetProperty("missing"));
		// CheckData rejects text that is not JSON and JSON holding only a muid. It accepts the
		// player's full serialization.
		Assert.False(BTPlayerData.CheckData(Encoding.UTF8.GetBytes("{\"muid\":\"x\"}")));
		Assert.False(BTPlayerData.CheckData(Encoding.UTF8.GetBytes("not json")));
		Assert.True(BTPlayerData.CheckData(Encoding.UTF8.GetBytes(JsonUtility.ToJson(Player))));
	}

	[Fact]
	public void DataTypesRoundTrip()
	{
		var map = new MapDataBase { sceneName = "map_Floor_01", mapdata = new[] { new LOBSTER.ShapeVector() }, width = 30f, height = 20f };
		MapDataBase mapCopy = JsonUtility.FromJson<MapDataBase>(JsonUtility.ToJson(map));
		Assert.Equal(new object[] { "map_Floor_01", 1, 30f, 20f }, new object[] { mapCopy.sceneName, mapCopy.mapdata.Length, mapCopy.width, mapCopy.height });
		// inputSequence comes back from the JsonUtility round trip as the unsigned long 12UL.
		NetInput input = JsonUtility.FromJson<NetInput>(JsonUtility.ToJson(new NetInput { serverTargetAngle = 90f, accel = 0.5f, inputSequence = 12 }));
		Assert.Equal(new object[] { 90f, 0.5f, 12UL }, new object[] { input.serverTargetAngle, input.accel, input.inputSequence });
	}
}
