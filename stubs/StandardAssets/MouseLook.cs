// Stand-in for Standard Assets' MouseLook: mouse X turns the character, mouse Y pitches the camera; cursor lock.
using System;
using UnityEngine;

[Serializable]
public class MouseLook
{
    public float XSensitivity = 2f;
    public float YSensitivity = 2f;
    public bool clampVerticalRotation = true;
    public float MinimumX = -90f;
    public float MaximumX = 90f;
    public bool lockCursor = true;

    Quaternion characterRot, cameraRot;
    float pitch;

    public void Init(Transform character, Transform camera)
    {
        characterRot = character.localRotation;
        cameraRot = camera.localRotation;
        pitch = 0f;
    }

    // Pitch is measured from the camera's rotation at Init; while lockCursor is set the cursor stays
    // locked and hidden.
    public void LookRotation(Transform character, Transform camera)
    {
        characterRot *= Quaternion.Euler(0f, Input.GetAxis("Mouse X") * XSensitivity, 0f);
        pitch -= Input.GetAxis("Mouse Y") * YSensitivity;
        if (clampVerticalRotation)
            pitch = Mathf.Clamp(pitch, MinimumX, MaximumX);
        character.localRotation = characterRot;
        camera.localRotation = cameraRot * Quaternion.Euler(pitch, 0f, 0f);
        if (lockCursor)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    public void SetCursorLock(bool value)
    {
        lockCursor = value;
        Cursor.lockState = value ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !value;
    }
}
