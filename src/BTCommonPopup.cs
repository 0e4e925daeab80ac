/*
 * Dialog whose buttons invoke optional yes and no actions; onClose2 runs whenever the component is
 * disabled, for example when its popup is hidden.
 */
using System;
using TMPro;
using UnityEngine;

public class BTCommonPopup : MonoBehaviour
{
	public Action onYes;

	public Action onNo;

	public Action onClose2;

	public TextMeshProUGUI mainText;

	public void OnYes()
	{
		onYes?.Invoke();
	}

	public void OnNo()
	{
		onNo?.Invoke();
	}

	private void OnDisable()
	{
		onClose2?.Invoke();
	}
}
