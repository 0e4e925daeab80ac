/*
 * changeSet clamps the index into partSets and shows only that set; with three sets, 7 shows the
 * last and -2 the first.
 */
using UnityEngine;

public class TankUpgradeSet2 : MonoBehaviour
{
	public bool isPreview;

	public Transform turretTransform;

	public GameObject[] partSets;

	public void changeSet(int index)
	{
		if (index >= partSets.Length)
		{
			index = partSets.Length - 1;
		}
		if (index < 0)
		{
			index = 0;
		}
		for (int i = 0; i < partSets.Length; i++)
		{
			partSets[i].SetActive(i == index);
		}
	}
}
