/*
 * Contract for controller input as paired press and release callbacks for trigger, A, B and grip
 * buttons, while touchpad callbacks also carry the touch axis.
 */
using UnityEngine;

public interface IInputReceiver
{
    void TriggerPressed();
    void TriggerReleased();
    void ButtonAPressed();
    void ButtonAReleased();
    void ButtonBPressed();
    void ButtonBReleased();
    void GripPressed();
    void GripReleased();
    void TouchpadPressed(Vector2 axis);
    void TouchpadReleased(Vector2 axis);
    void TouchpadTouched(Vector2 axis);
    void TouchpadUntouched(Vector2 axis);
}
