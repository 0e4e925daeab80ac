/*
 * Tank definitions and integer settings read from the game-data JSON. GetData throws for an
 * unknown key. GetTankRecord gives null for an unknown tank ID and the first match when IDs
 * repeat.
 */
using System;
using System.Collections.Generic;

namespace TGDataCommon
{
	[Serializable]
	public class TankData
	{
		public string tankID;
		public int tank_type;
		public string displayName;
	}
}

[Serializable]
public class GameSetting
{
	public Dictionary<string, int> values = new Dictionary<string, int>();

	public int GetData(string key)
	{
		return values[key];
	}
}

[Serializable]
public class GameData
{
	public GameSetting gameSetting = new GameSetting();
	public List<TGDataCommon.TankData> tanks = new List<TGDataCommon.TankData>();
}

public class GameDataObject
{
	public GameData data = new GameData();

	public TGDataCommon.TankData GetTankRecord(string tankID)
	{
		return data.tanks.Find((TGDataCommon.TankData t) => t.tankID == tankID);
	}
}
