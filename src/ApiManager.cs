/*
 * Posts JSON messages to the game server and caches rank, own-rank and gift data in PlayerPrefs.
 * Request serializes on the caller's thread and sends on a thread-pool task. Any failure becomes a
 * ResponseData holding only the error text. The callback is queued on LateUpdaterLastOrder, so it
 * runs in a later LateUpdate on the frame loop rather than on the background thread.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Messages;
using UnityEngine;

public static class ApiManager
{
	public static string serverAddress = "http://127.0.0.1:8080";

	public static string API_CREATE => serverAddress + "/create";

	public static string API_RANK => serverAddress + "/rank";

	public static string API_SET => serverAddress + "/set";

	public static string API_PAYMENT => serverAddress + "/payment";

	/// <summary>
	/// One client serves all requests; a server silent for 10 seconds makes the call throw, which
	/// is returned as an error response.
	/// </summary>
	private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

	public static void Request(string url, object message, Action<ResponseData> callback)
	{
		string json = (message == null) ? "" : JsonUtility.ToJson(message);
		Task.Run(async delegate
		{
			ResponseData response;
			try
			{
				HttpResponseMessage answer = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
				// Non-success statuses throw here too, so they reach the callback with STATUS
				// false, CODE 0 and the message in RESDATA.error.
				answer.EnsureSuccessStatusCode();
				response = JsonUtility.FromJson<ResponseData>(await answer.Content.ReadAsStringAsync());
			}
			catch (Exception ex)
			{
				response = new ResponseData { RESDATA = new RESDATA { error = ex.Message } };
			}
			LateUpdaterLastOrder.AddAction(delegate
			{
				callback(response);
			});
		});
	}

	private static void Save(string key, object value)
	{
		PlayerPrefs.SetString(key, JsonUtility.ToJson(value));
	}

	private static T Load<T>(string key) where T : new()
	{
		string json = PlayerPrefs.GetString(key);
		// A key never saved gives a fresh empty object instead of null.
		return string.IsNullOrEmpty(json) ? new T() : JsonUtility.FromJson<T>(json);
	}

	public static void RankSave(List<RANKITEM> list, bool isWorldRanking = true)
	{
		Save(isWorldRanking ? "rank_world" : "rank_local", list);
	}

	public static List<RANKITEM> RankLoad(bool isWorldRanking = true)
	{
		return Load<List<RANKITEM>>(isWorldRanking ? "rank_world" : "rank_local");
	}

	public static void MyRankSave(MYRANK myRank)
	{
		Save("myrank", myRank);
	}

	public static MYRANK MyRankLoad()
	{
		return Load<MYRANK>("myrank");
	}

	public static void GiftSave(List<GIFTITEM> list)
	{
		Save("gift", list);
	}

	public static List<GIFTITEM> GiftLoad()
	{
		return Load<List<GIFTITEM>>("gift");
	}
}
