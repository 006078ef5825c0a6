using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Forwards OnEnable and OnDisable to inspector events.
/// </summary>
public class EventOnFunctions : MonoBehaviour
{
    public UnityEvent Enabled, Disabled;
    void OnEnable()
    {
        Enabled.Invoke();
    }
    void OnDisable()
    {
        Disabled.Invoke();
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
