/*
 * Applies the player's saved graphics quality: the quality level and fog when the object wakes,
 * and the main camera's far clip and rendering path after each PlayerSpawned broadcast. Quality
 * reads and writes Account.GraphicQuality, but setting it applies nothing until an Apply method is
 * called.
 */
using UnityEngine;

public class SettingsController : MonoBehaviour
{
	public enum GraphicQuality
	{
		low,
		medium,
		best
	};
	
	private GraphicQuality quality = Account.GraphicQuality;
	public GraphicQuality Quality 
	{
		get
		{
			return quality;
		}
		set
		{
			quality = value;
			Account.GraphicQuality = quality;
		}
	}
	
	void PlayerSpawned()
	{
		ApplyCameraClip ();
	}
	
	void Awake()
	{
		ApplyGraphicQuality();
	}
	
	public void ApplyGraphicQuality()
	{
		if (Debug.isDebugBuild) Debug.Log ("Applying graph settings " + Quality);
		// The levels are low 0, medium 1 and best 3. Fog is off only on low.
		switch (Quality)
		{
		case GraphicQuality.low:
			QualitySettings.SetQualityLevel(0);
			RenderSettings.fog = false;
		break;
			
		case GraphicQuality.medium:
			QualitySettings.SetQualityLevel(1);
			RenderSettings.fog = true;
		break;
			
		case GraphicQuality.best:
			QualitySettings.SetQualityLevel(3);
			RenderSettings.fog = true;
		break;
		}
	}
	
	/// <summary>
	/// Needs Camera.main, so it waits for PlayerSpawned instead of Awake.
	/// </summary>
	public void ApplyCameraClip()
	{
		switch (Quality)
		{
		case GraphicQuality.low:
			Camera.main.farClipPlane = 40;
			Camera.main.renderingPath = RenderingPath.VertexLit;
		break;
			
		case GraphicQuality.medium:
			Camera.main.farClipPlane = 60;
			Camera.main.renderingPath = RenderingPath.Forward;
		break;
			
		case GraphicQuality.best:
			Camera.main.farClipPlane = 60;
			Camera.main.renderingPath = RenderingPath.Forward;
		break;
		}
	}
}
