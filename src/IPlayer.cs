/*
 * Contract for a player: forced grabbing and releasing of interactables, flashlight toggling,
 * network member identity and showing or hiding the avatar.
 */
using UnityEngine;

public interface IPlayer
{
    GameObject forceStartGrabbing(InteractableGeneric ig);
    void ForceRelease();
    void toggleFlashlight();
    bool isLocal();
    ulong getMemberID();
    void setMemberID(ulong toSet);
    void hideAvatar();
    void showAvatar();
    bool isHoldingItem();
}
