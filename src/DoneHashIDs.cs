/*
 * Holds the animator parameter ids the scripts pass to Animator. It sits on the GameController
 * object, and Instance gives that one.
 */
using UnityEngine;

public class DoneHashIDs : MonoBehaviour
{
	public int speedFloat;
	public int attack;
	public int vomit;
	public int canVomit;
	public int deadBool;
	public int talk;
	public int canAttackBool;

	public static DoneHashIDs Instance()
	{
		return GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
	}

	void Awake()
	{
		speedFloat = Animator.StringToHash("Speed");
		attack = Animator.StringToHash("Attack");
		vomit = Animator.StringToHash("Vomit");
		canVomit = Animator.StringToHash("CanVomit");
		deadBool = Animator.StringToHash("Dead");
		talk = Animator.StringToHash("Talk");
		canAttackBool = Animator.StringToHash("CanAttack");
	}
}
