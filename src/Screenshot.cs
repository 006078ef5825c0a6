using UnityEngine;

public class Screenshot : MonoBehaviour
{
    int count;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            // The random prefix plus the counter makes file names; they can still repeat.
            // Supersize 2 doubles the resolution.
            ScreenCapture.CaptureScreenshot(Random.Range(0, 1000) + "-" + count, 2);
            count++;
        }
    }
}
