/*
 * Fires OnTrigger when a collider tagged TeleportAreaPlayer enters this object's trigger collider.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerTrigger : MonoBehaviour
{

    public UnityEvent OnTrigger;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("TeleportAreaPlayer"))
        {
            OnTrigger.Invoke();
        }
    }
}
