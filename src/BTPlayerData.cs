/*
 * Serializable player save. Init either restores Intance from the PlayerPrefs key "BTPlayerData"
 * or creates a new record owning one starter tank, and Save writes Intance back under that key.
 * Load and CheckData read the same JSON from UTF-8 bytes. Coin changes made through the Coin
 * setter raise the static OnCoinUpdate event. Properties form a key-value list whose entries are
 * created on first lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Serializable]
public class BTProperty
{
	public string key;
	public int intValue;
	public string stringValue;
}

[Serializable]
public class BTInventoryData
{
	public string uid;
	public string tankID;
	public int tankLevel;
	public bool isNew;
}

[Serializable]
public class BTPlayerData
{
	public const string StarterTankID = "tank_a01";

	/// <summary>
	/// Init and Load replace this object rather than change it, so a reference taken earlier keeps
	/// the old data; Init ignores the instance it is called on.
	/// </summary>
	public static BTPlayerData Intance = new BTPlayerData();

	public static event Action<int> OnCoinUpdate;

	public string muid;
	public string PlayerNickName;
	public int PlayerFlag;
	public int ver;
	public int TotalKill;
	public int TotalRound;
	public int BestKill;
	/// <summary>
	/// Public so the JSON serializer stores it; writing it directly skips OnCoinUpdate.
	/// </summary>
	public int _coin;
	public string currentSelectedTank;
	public List<BTInventoryData> inventory = new List<BTInventoryData>();
	public List<BTProperty> properties = new List<BTProperty>();

	public int Coin
	{
		get
		{
			return _coin;
		}
		set
		{
			_coin = value;
			CoinUpdate();
		}
	}

	public void Init()
	{
		string json = PlayerPrefs.GetString("BTPlayerData");
		if (!string.IsNullOrEmpty(json))
		{
			Intance = JsonUtility.FromJson<BTPlayerData>(json);
			return;
		}
		BTInventoryData starter = new BTInventoryData
		{
			uid = Guid.NewGuid().ToString("N"),
			tankID = StarterTankID,
			tankLevel = 1
		};
		Intance = new BTPlayerData
		{
			ver = 2,
			currentSelectedTank = starter.uid
		};
		Intance.inventory.Add(starter);
	}

	public void CoinUpdate()
	{
		OnCoinUpdate?.Invoke(_coin);
	}

	public BTProperty GetProperty(string key, int defaultValue = 0)
	{
		// A miss adds an entry that Save will persist; for example, GetProperty("x", 5) on an
		// empty list stores intValue 5 and stringValue "5", and later calls return that entry
		// whatever default they pass.
		BTProperty property = properties.Find((BTProperty p) => p.key == key);
		if (property == null)
		{
			property = new BTProperty
			{
				key = key,
				intValue = defaultValue,
				stringValue = defaultValue.ToString()
			};
			properties.Add(property);
		}
		return property;
	}

	public BTProperty SetProperty(string key, string value)
	{
		BTProperty property = GetProperty(key);
		property.stringValue = value;
		return property;
	}

	public BTProperty SetProperty(string key, int value)
	{
		BTProperty property = GetProperty(key);
		property.intValue = value;
		return property;
	}

	public BTInventoryData GetByTankUID(string uid)
	{
		return inventory.Find((BTInventoryData p) => p.uid == uid);
	}

	public static void Save()
	{
		PlayerPrefs.SetString("BTPlayerData", JsonUtility.ToJson(Intance));
	}

	public static void Load(byte[] data)
	{
		Intance = JsonUtility.FromJson<BTPlayerData>(Encoding.UTF8.GetString(data));
	}

	public static bool CheckData(byte[] data)
	{
		try
		{
			BTPlayerData player = JsonUtility.FromJson<BTPlayerData>(Encoding.UTF8.GetString(data));
			// Data counts as valid only with at least one tank; null bytes or malformed JSON throw
			// and give false.
			return player != null && player.inventory != null && player.inventory.Count > 0;
		}
		catch (Exception)
		{
			return false;
		}
	}
}
