/*
 * Lets a non-VR player move a LinearDriveEvents component. StartUsing stores the using object's
 * transform and calls HandHoverUpdate with false, and StopUsing repeats the call with true.
 */
using UnityEngine;

[RequireComponent(typeof(LinearDriveEvents))]
public class InteractableLinearDrive : InteractableGeneric
{
	public override void Reset()
	{
		isUsable = true;
		isLockRotation = true;
	}

	LinearDriveEvents myDrive;

	Transform usingObj;

	// Use this for initialization
	protected override void Start()
	{
		myDrive = GetComponent<LinearDriveEvents>();
	}

	public override void StartUsing(GameObject touchingObject)
	{
		if(Singleton<NetworkManager>.instance && !Singleton<NetworkManager>.instance.isVR)
		{
			usingObj = touchingObject.transform;
			myDrive.HandHoverUpdate(usingObj,false);
		}
	}

	public override void StopUsing()
	{
		if (Singleton<NetworkManager>.instance && !Singleton<NetworkManager>.instance.isVR)
		{
			// Reuses the transform stored by StartUsing, behind the same NetworkManager check.
			myDrive.HandHoverUpdate(usingObj, true);
		}
	}
}
