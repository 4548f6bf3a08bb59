/*
 * Once a second, switches each tagged anchor's parent block on when the camera is nearer than
 * enableDistance and off beyond disableDistance; between the two distances a block keeps its
 * state. Nothing runs until PlayerSpawned stores the main camera.
 */
using UnityEngine;

public class CityQuad : MonoBehaviour
{
    public float
            enableDistance = 50f,
            disableDistance = 70f;

    private float updateReduce;
    private GameObject player;

    private GameObject[] cityQuads;

    void Start()
    {
        // Only active anchors are found here, and the array keeps them after their blocks are
        // later switched off.
        cityQuads = GameObject.FindGameObjectsWithTag("CityQuad");
    }

    void PlayerSpawned()
    {
        player = Camera.main.gameObject;
    }

    void Update()
    {
        if (player == null)
            return;

        if (updateReduce < 1)
        {
            updateReduce += Time.deltaTime;
            return;}
        updateReduce = 0;

        foreach (var quad in cityQuads)
        {
            float dist = (player.transform.position - quad.transform.position).magnitude;
            if (dist < enableDistance)
            {
                quad.transform.parent.gameObject.SetActive(true);
            }else if (dist > disableDistance)
            {
                quad.transform.parent.gameObject.SetActive(false);
            }
        }
    }
}
