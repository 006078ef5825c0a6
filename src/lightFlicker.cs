/*
 * Drives the light's intensity along flickerCurve over duration seconds, scaled by the intensity
 * read in Start. With loop set it repeats; otherwise it stops changing after one pass.
 */
using UnityEngine;

public class lightFlicker : MonoBehaviour
{

    public AnimationCurve flickerCurve;
    float intensity = 1.0f;
    public float duration = 1.0f;
    public Light myLight;
    float currtime;
    public bool loop;
    // Start is called before the first frame update
    void Start()
    {
        if (myLight == null)
        {
            myLight = GetComponent<Light>();
        }

        intensity = myLight.intensity;
    }

    // Update is called once per frame
    void Update()
    {
        if (currtime >= duration)
        {
            if (loop)
            {
                // Subtracting keeps the overshoot, so the timing does not drift. For example, with
                // duration 1 and currtime 1.03, the next pass starts at 0.03.
                currtime -= duration;
            }
            else
            {

                // Without a loop, the intensity stays at the last value set, which is the curve
                // just before 1, not exactly its end.
                return;
            }
        }

        // The curve is sampled from 0 up to just under 1 of the normalized time.
        myLight.intensity = intensity * flickerCurve.Evaluate(currtime / duration);

        currtime += Time.deltaTime;
    }
}
