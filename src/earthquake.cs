using UnityEngine;

public class earthquake : MonoBehaviour
{
    private Vector3 origPos;
    // Start is called before the first frame update
    void Start()
    {
        origPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Offsets are only positive, so the object jitters to one side of its start, up to 0.01 on
        // x and 0.005 on z.
        transform.position = origPos + new Vector3(Random.Range(0f, 0.01f), 0, Random.Range(0f, 0.005f));
    }
}
