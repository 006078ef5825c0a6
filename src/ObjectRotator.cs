using UnityEngine;

/// <summary>
/// Each Trigger() turns the object once by axis times speed in degrees, in local space.
/// </summary>
public class ObjectRotator : MonoBehaviour
{

    public Vector3 axis;
    public float speed;
    // Start is called before the first frame update
    void Start()
    {

    }
    public void Trigger()
    {
        transform.Rotate(axis.x * speed, axis.y * speed, axis.z * speed);
    }
}
