/*
 * Moves the local player, found as the playerWrapper above the main camera, to a target transform
 * when Trigger runs. Movement can be stopped and other avatars hidden first, and afterwards the
 * GameManager's OnTeleport event is raised if a GameManager exists.
 */
using UnityEngine;

public class TeleportLocalPlayer : MonoBehaviour {
    public Transform target;
    public bool stopMovement;
    public bool hideOthers;
    public void Trigger()
    {
        playerWrapper local = Camera.main.GetComponentInParent<playerWrapper>();
        if(local != null)
        {
            if(stopMovement)
            {
                // A FirstPersonController above the wrapper means a non-VR player, whose movement
                // is stopped; otherwise the SteamVR Player's Teleport component is disabled
                // instead.
                FirstPersonController fpc = local.GetComponentInParent<FirstPersonController>();
                if (fpc)
                {
                    fpc.moving = false;
                }
                else
                {
                    Valve.VR.InteractionSystem.Player player = local.GetComponentInParent<Valve.VR.InteractionSystem.Player>();
                    Valve.VR.InteractionSystem.Teleport tp = player.GetComponentInChildren<Valve.VR.InteractionSystem.Teleport>();
                    tp.enabled = false;
                }
            }
            if(hideOthers)
            {
                Singleton<PlayerManager>.instance.HideAllAvatars();
            }
            // Stopping and hiding happen before the move, and OnTeleport fires only after it.
            local.teleportPlayer(target);
            if (Singleton<GameManager>.instance)
            {
                Singleton<GameManager>.instance.eventsConfig.OnTeleport.Invoke();
            }
        }
        else
        {
            Debug.LogWarning("Tried to teleport player, but no playerwrapper was found");
        }
    }
}
