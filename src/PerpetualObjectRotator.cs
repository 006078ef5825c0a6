/*
 * Once triggered, rotates the transform every frame about axis at speed degrees per second. The
 * flag is never cleared, so the rotation continues whenever the component is enabled.
 */
using UnityEngine;

public class PerpetualObjectRotator : MonoBehaviour
{
    public float speed;
    public Vector3 axis;
    public bool triggerOnEnable;
    bool triggered;

    private void OnEnable()
    {
        if (triggerOnEnable)
        {
            Trigger();
        }
    }
    public void Trigger()
    {
        triggered = true;
    }
    void Update()
    {
        if (triggered)
        {
            // Scaling by deltaTime keeps the rotation rate independent of frame rate.
            float spd = speed * Time.deltaTime;
            transform.Rotate(axis.x * spd, axis.y * spd, axis.z * spd);
        }
    }
}
