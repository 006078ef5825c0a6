/*
 * Polls this object's Hand controller each frame and forwards each press and release to every
 * IInputReceiver found beneath it, including inactive ones. The trigger axis, A, grip, application
 * menu and touchpad buttons map to the receivers' Trigger, ButtonA, Grip, ButtonB and Touchpad
 * calls. Touchpad calls also pass the touchpad axis, and touch start and end go out separately
 * from clicks. Nothing is sent on frames when the hand has no controller.
 */
using UnityEngine;
using Valve.VR;
using Valve.VR.InteractionSystem;

public class SteamVR_ControllerListener : MonoBehaviour {

	Hand myHand;
	IInputReceiver[] receivers;
	public int handID;

	/// <summary>
	/// Reads through to the Hand found in Start; Update skips the frame when this is null.
	/// </summary>
	public SteamVR_Controller.Device controller
	{
		get
		{
			return myHand.controller;
		}
	}

	void Start () {
		myHand = GetComponent<Hand>();
		Debug.Log("Controller Listener was initialized, index: " + handID);
		receivers = GetComponentsInChildren<IInputReceiver>(true);
	}

	void Update () {
		// Receivers are searched for again only while none have been found; once any are found,
		// the list is not refreshed.
		if (receivers.Length == 0)
		{
			receivers = GetComponentsInChildren<IInputReceiver>(true);
		}

		SteamVR_Controller.Device controller = 	this.controller;
		if (controller == null)
			return;
		if (controller.GetPressDown(EVRButtonId.k_EButton_Axis1))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.TriggerPressed();
			}
		}
		if (controller.GetPressUp(EVRButtonId.k_EButton_Axis1))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.TriggerReleased();
			}
		}

		if (controller.GetPressDown(EVRButtonId.k_EButton_A))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.ButtonAPressed();
			}
		}
		if (controller.GetPressUp(EVRButtonId.k_EButton_A))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.ButtonAReleased();
			}
		}

		if (controller.GetPressDown(EVRButtonId.k_EButton_Grip))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.GripPressed();
			}
			Debug.Log("Grip pressed on " + controller);
		}
		if (controller.GetPressUp(EVRButtonId.k_EButton_Grip))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.GripReleased();
			}
		}

		// The application menu button is reported to receivers as button B.
		if (controller.GetPressDown(EVRButtonId.k_EButton_ApplicationMenu))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.ButtonBPressed();
			}
		}
		if (controller.GetPressUp(EVRButtonId.k_EButton_ApplicationMenu))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.ButtonBReleased();
			}
		}

		if (controller.GetPressDown(EVRButtonId.k_EButton_Axis0))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				// The axis is read in the frame of the event, so receivers get the touchpad
				// position at press and at release.
				receiver.TouchpadPressed(controller.GetAxis(EVRButtonId.k_EButton_Axis0));
			}
		}
		if (controller.GetPressUp(EVRButtonId.k_EButton_Axis0))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.TouchpadReleased(controller.GetAxis(EVRButtonId.k_EButton_Axis0));
			}
		}

		if (controller.GetTouchDown(EVRButtonId.k_EButton_Axis0))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.TouchpadTouched(controller.GetAxis(EVRButtonId.k_EButton_Axis0));
			}
		}
		if (controller.GetTouchUp(EVRButtonId.k_EButton_Axis0))
		{
			foreach (IInputReceiver receiver in receivers)
			{
				receiver.TouchpadUntouched(controller.GetAxis(EVRButtonId.k_EButton_Axis0));
			}
		}
	}
}
