/*
 * Each frame, casts a 5-unit ray forward from this transform and tracks which InteractableGeneric
 * it points at. When the target changes, the old one gets StopTouching and the new one
 * StartTouching, and losing the hit also ends touching. Trigger uses the touched object, calling
 * StartUsing and then StopUsing at once, if it is usable. An optional LineRenderer draws the ray,
 * and the object switches itself off in any scene other than build index 0.
 */
using UnityEngine;

public class RaytraceInteract : MonoBehaviour
{

    GameObject touchingObject;
    InteractableGeneric touchingObjectScript;
    public LayerMask UseMask = -293;
    public LineRenderer myUI;
    // Use this for initialization
    void Start()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != 0) {
            gameObject.SetActive(false);
            this.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (myUI != null)
        {
            myUI.SetPosition(0, transform.position);
            myUI.SetPosition(1, transform.position + transform.forward * 5);
        }
        RaycastHit usehit;
        if (Physics.Raycast(transform.position, transform.forward, out usehit, 5.0f, UseMask))
        {
            InteractableGeneric usable = usehit.collider.gameObject.GetComponent<InteractableGeneric>();
            // A hit on a collider without InteractableGeneric gives null, which counts as a
            // change: it stops the current target and leaves nothing touched.
            if (usable != touchingObjectScript)
            {
                if (touchingObject != null)
                {
                    if (touchingObjectScript != null)
                    {
                        touchingObjectScript.StopTouching();
                    }
                    touchingObject = null;
                    touchingObjectScript = null;
                }
                touchingObject = null;
                if (usable != null)
                {
                    touchingObject = usable.gameObject;
                    usable.StartTouching();
                }
                touchingObjectScript = usable;
            }
        }
        else
        {
            if (touchingObject != null)
            {
                if (touchingObjectScript != null)
                {
                    touchingObjectScript.StopTouching();
                }
                touchingObject = null;
                touchingObjectScript = null;
            }
        }
    }
    
    public void Trigger()
    {
        if (this.enabled && touchingObjectScript != null && touchingObjectScript.isUsable)
        {
            touchingObjectScript.StartUsing(this.gameObject);
            touchingObjectScript.StopUsing();
        }
    }
}
