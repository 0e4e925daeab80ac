// Stand-in for Google Play Games saved games behind the maker's GpgsManager: one cloud slot holding the
// player's bytes. It answers on a later frame, as the service does.
using System;
using System.Text;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public interface ISavedGameMetadata
	{
		/// <summary>
		/// Unlike this stub, the real ISavedGameMetadata holds no saved bytes.
		/// </summary>
		byte[] Data { get; }
	}
}

public static class GpgsManager
{
	private class SavedGame : ISavedGameMetadata
	{
		public byte[] Data { get; set; }
	}

	public static ISavedGameMetadata cloudSlot;
	public static bool isSignedIn;
	public static Action OnSaveWorkFail;
	public static Action<byte[], ISavedGameMetadata> OnSaveWorkSuccess;
	public static Action<ISavedGameMetadata> OnLoadCheck;

	public static void Init() => isSignedIn = true;

	private static void Answer(Action answer) => LateUpdaterLastOrder.AddAction(isSignedIn ? answer : () => OnSaveWorkFail());

	public static void SaveGame()
	{
		Answer(delegate
		{
			cloudSlot = new SavedGame { Data = Encoding.UTF8.GetBytes(JsonUtility.ToJson(BTPlayerData.Intance)) };
			OnSaveWorkSuccess(cloudSlot.Data, cloudSlot);
		});
	}

	public static void LoadGame() => Answer(() => OnLoadCheck(cloudSlot));

	public static void LoadGame(ISavedGameMetadata game) => Answer(() => OnSaveWorkSuccess(game.Data, game));
}
