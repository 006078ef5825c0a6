using UnityEngine;
using UnityEngine.SceneManagement;

public class scenechanger : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Keys 1 to 3 load build indices 0 to 2.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            loadScene(0);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            loadScene(1);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            loadScene(2);
        }
    }

    void loadScene(int i)
    {
        // Requires the main camera to sit under a FirstPersonController, which is destroyed before
        // the load.
        FirstPersonController cam = Camera.main.GetComponentInParent<FirstPersonController>();
        Destroy(cam.gameObject);
        SceneManager.LoadScene(i);

    }
}
