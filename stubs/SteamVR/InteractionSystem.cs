// Stand-in for the SteamVR Interaction System: the player rig, hands (hover by collider box), interactables, teleport.
using System;
using UnityEngine;

namespace Valve.VR.InteractionSystem
{
    public class Player : MonoBehaviour { }

    public class Interactable : MonoBehaviour { }

    public class LinearMapping : MonoBehaviour
    {
        public float value;
    }

    public class Teleport : MonoBehaviour
    {
        public ulong teleportButtonMask = 1ul << (int)EVRButtonId.k_EButton_SteamVR_Touchpad;
        public bool showPlayAreaMarker = true;
    }

    public class Hand : MonoBehaviour
    {
        // Stand-in: index of this hand's SteamVR_Controller device; -1 means no controller.
        public int deviceIndex = -1;
        [NonSerialized] Interactable hoverLocked;

        public SteamVR_Controller.Device controller
        {
            get { return deviceIndex < 0 ? null : SteamVR_Controller.Input(deviceIndex); }
        }

        /// <summary>
        /// All three button reads use a full trigger press, with no mouse fallback. The Interaction
        /// System's Hand reads the hair trigger instead, and the left mouse button when there is no
        /// SteamVR.
        /// </summary>
        public bool GetStandardInteractionButtonDown() { return controller != null && controller.GetPressDown(EVRButtonId.k_EButton_SteamVR_Trigger); }
        public bool GetStandardInteractionButtonUp() { return controller != null && controller.GetPressUp(EVRButtonId.k_EButton_SteamVR_Trigger); }
        public bool GetStandardInteractionButton() { return controller != null && controller.GetPress(EVRButtonId.k_EButton_SteamVR_Trigger); }

        public void HoverLock(Interactable interactable) { hoverLocked = interactable; }

        public void HoverUnlock(Interactable interactable)
        {
            if (hoverLocked == interactable)
                hoverLocked = null;
        }

        // Hovers the locked interactable, else the one whose enabled collider box holds the hand (nearest centre).
        void Update()
        {
            Interactable target = hoverLocked;
            if (target == null)
            {
                Vector3 p = transform.position;
                float best = float.MaxValue;
                foreach (Collider c in FindObjectsOfType<Collider>())
                {
                    if (!c.enabled || !c.bounds.Contains(p))
                        continue;
                    Interactable i = c.GetComponentInParent<Interactable>();
                    float d = (c.bounds.center - p).sqrMagnitude;
                    if (i != null && d < best)
                    {
                        best = d;
                        target = i;
                    }
                }
            }
            // Only HandHoverUpdate is sent here. The Interaction System's Hand also sends
            // OnHandHoverBegin and OnHandHoverEnd.
            if (target != null)
                target.gameObject.SendMessage("HandHoverUpdate", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
