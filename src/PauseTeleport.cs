using UnityEngine;
using Valve.VR.InteractionSystem;

/// <summary>
/// Turns teleporting off while this object is active and back on when it goes inactive.
/// </summary>
public class PauseTeleport : MonoBehaviour {

    Teleport tp;

	void OnEnable () {
		tp.enabled = false;
	}
    void OnDisable()
    {
        tp.enabled = true;
    }

	// Use this for initialization
	void Awake () {
		Player player = GetComponentInParent<Player>();
        tp = player.gameObject.GetComponentInChildren<Teleport>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
