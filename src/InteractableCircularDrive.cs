/*
 * Turns a CircularDriveEvents component from mouse motion on non-VR setups. StartUsing sets a
 * flag, and each Update then passes Mouse Y (when UpDown is set) or Mouse X to NoVRUse, scaled by
 * angleSpeed, frame time and a sign. StopUsing clears the flag.
 */
using UnityEngine;

[RequireComponent(typeof(CircularDriveEvents))]
public class InteractableCircularDrive : InteractableGeneric {

	CircularDriveEvents myDrive;

	Transform usingObj;

	bool beingused;
	public override void Reset()
	{
		isUsable = true;
		isLockRotation = true;
	}

	// Use this for initialization
	protected override void Start () {
		myDrive = GetComponent<CircularDriveEvents>();
		// reverse sets the sign to -1, so the same mouse movement turns the drive the other way.
		if(reverse)
		{
			multiplier = -1;
		}
	}

	public float angleSpeed = 90;
	float multiplier = 1;
	public override void StartUsing(GameObject touchingObject)
	{
		if (Singleton<NetworkManager>.instance && !Singleton<NetworkManager>.instance.isVR)
		{
			beingused = true;
		}
	}

	protected override void Update()
	{
		if (beingused) {
			if (UpDown) {
				myDrive.NoVRUse (-(Input.GetAxis ("Mouse Y") * Time.deltaTime * angleSpeed * multiplier));
			} 
			else {
				myDrive.NoVRUse(Input.GetAxis ("Mouse X") * Time.deltaTime * angleSpeed * multiplier);
			}
		}
	}

	public override void StopUsing()
	{
		beingused = false;
	}
}
