/*
 * Raises OnLook the first time Trigger is called; every later call does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class LookTriggerEvents : MonoBehaviour
{
	bool onlyOnce;

	public UnityEvent OnLook;
	public float delay;
	[HideInInspector]
	public bool waitingfordelay;

	// Use this for initialization
	void Start () {
		
	}

	public void Trigger()
	{
		if (onlyOnce)
		{
			return;
		}
		else
		{
			onlyOnce = true;
			OnLook.Invoke();
		}
	}
}
