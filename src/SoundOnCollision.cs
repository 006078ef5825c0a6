/*
 * Fires onCollision when this rigidbody starts touching a collider that has an InteractableObject
 * on itself or on a parent.
 */
using UnityEngine;
using UnityEngine.Events;
[RequireComponent(typeof(Rigidbody))]
public class SoundOnCollision : MonoBehaviour
{

    public UnityEvent onCollision;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnCollisionEnter(Collision collision)
    {
        // GetComponentInParent also checks the collider's own GameObject.
        if(collision.collider.GetComponentInParent<InteractableObject>()!=null)
        {


            onCollision.Invoke();
        }
    }
}
