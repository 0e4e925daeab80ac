/*
 * Lists the player's tanks as one "name Lv.level" line each, with names taken from the game data;
 * given a uid, it asks BTMainUI to show the tank-change popup for that entry, which is null if the
 * uid is unknown.
 */
using TMPro;
using UnityEngine;

public class BTInventory : MonoBehaviour
{
	public TextMeshProUGUI label;

	public void Setup()
	{
		string text = "";
		foreach (BTInventoryData tank in BTPlayerData.Intance.inventory)
		{
			text += BTMainUI.Instance.gamedata.GetTankRecord(tank.tankID).displayName + " Lv." + tank.tankLevel + "\n";
		}
		label.text = text;
	}

	public void Setup(string uid)
	{
		BTMainUI.Instance.OnTankChangePopup(BTPlayerData.Intance.GetByTankUID(uid));
	}
}
