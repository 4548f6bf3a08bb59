/*
 * Reloads the scene that is loaded now by passing its own index back to the level loader.
 */
using UnityEngine;

public static class Utils
{
	public static void ReloadLevel()
	{
		Application.LoadLevel(Application.loadedLevel);
	}
}
