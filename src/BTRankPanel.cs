/*
 * Writes a ranking as numbered lines such as "1. name 120", counting from 1; an empty list gives
 * an empty label.
 */
using System.Collections.Generic;
using Messages;
using TMPro;
using UnityEngine;

public class BTRankPanel : MonoBehaviour
{
	public GameObject lastBanner;

	public TextMeshProUGUI label;

	public void InitData(List<RANKITEM> list)
	{
		string text = "";
		for (int i = 0; i < list.Count; i++)
		{
			text += (i + 1) + ". " + list[i].nickname + " " + list[i].score + "\n";
		}
		label.text = text;
	}
}
