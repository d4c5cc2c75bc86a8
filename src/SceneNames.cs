/*
 * Exposes a scene-name array through a static instance set in Awake; the last SceneNames object to
 * wake becomes the instance.
 */
using UnityEngine;

public class SceneNames : MonoBehaviour {
	
	public static SceneNames instance;

	public string[] scenes;
	
	public void Awake()
	{
		instance = this;
	}
}
