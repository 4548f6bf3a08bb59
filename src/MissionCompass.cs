/*
 * Rotates a UI arrow toward the mission target relative to the way the player faces. The texture
 * stays hidden until SetTarget gets a non-null target.
 */
using UnityEngine;

public class MissionCompass : MonoBehaviour
{
	Transform player, target;
	UITexture texture;

	// Use this for initialization
	void Start()
	{
		texture = GetComponent<UITexture>();
		texture.enabled = false;
	}

	// Update is called once per frame
	void Update()
	{
		if (target != null && player != null)
		{
			// Vector3.Angle is unsigned, so the sign of the cross product's y picks left or right;
			// the 65° tilt and 180° offset are fixed.
			transform.localEulerAngles = new Vector3(65f, 0, 180 + Vector3.Angle(player.forward, player.position - target.position) * Mathf.Sign(Vector3.Cross(player.forward, target.position - player.position).y));
		}
	}

	/// <summary>
	/// sets the target.
	/// </summary>
	/// <param name="target">Target.</param>
	public void SetTarget(Transform target)
	{
		this.target = target;
		// Uses the texture fetched in Start, so SetTarget must not run before Start.
		texture.enabled = (target != null);
	}

	/// <summary>
	/// sets the player transform for compass.
	/// </summary>
	/// <param name="player">Player.</param>
	public void SetPlayer(Transform player)
	{
		this.player = player;
	}
}
