/*
 * Passes the NavMeshAgent's speed to the animator's speedFloat each frame.
 */
using UnityEngine;

public class DoneEnemyAnimation : MonoBehaviour
{
	private NavMeshAgent nav;
	private Animator anim;
	private DoneHashIDs hash;

	void Awake()
	{
		nav = GetComponent<NavMeshAgent>();
		anim = GetComponent<Animator>();
		hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
	}

	void Update()
	{
		if (nav != null && anim != null)
		{
			anim.SetFloat(hash.speedFloat, nav.velocity.magnitude);
		}
	}
}
