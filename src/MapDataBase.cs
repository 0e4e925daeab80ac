/*
 * Serializable record of one scene's map: scene name, shape data, width and height.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LOBSTER;

[System.Serializable]
public class MapDataBase
{
	public string sceneName;
	public ShapeVector [] mapdata;
	public float width;
	public float height;
}
