/*
 * Spins the object about its up axis at rotationSpeed degrees per second.
 */
using UnityEngine;

public class CoinRotate : MonoBehaviour
{
    public float rotationSpeed = 50;

    void Update()
    {
        

        transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);
    }
}
