/*
 * Leaves decal objects spread at random around a point. They are blank placeholders: nothing
 * renders them here.
 */
using UnityEngine;

public class DecalPainter : MonoBehaviour
{
	public void Paint(Vector3 point, Color color, int count, float radius)
	{
		for (int i = 0; i < count; i++)
		{
			Vector3 offset = new Vector3(Random.Range(-radius, radius), Random.Range(-radius, radius), Random.Range(-radius, radius));
			GameObject decal = new GameObject("Decal");
			decal.transform.position = point + Vector3.ClampMagnitude(offset, radius);
		}
	}
}
