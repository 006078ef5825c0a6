/*
 * Moves the rig with the left controller's touchpad while it is touched, keeping it on the
 * NavMesh. Touched and Untouched set and clear the device that Update reads. Enabling turns off
 * teleport on the left InteractUse, and disabling turns it back on. Each frame a step is taken
 * only when a NavMesh point lies near the head's projected position, and the rig height then
 * follows that point. allowArea adds areas to the mask the probes search.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class dpadMovement : MonoBehaviour
{
    /// <summary>
    /// Null while the pad is not touched, and Update moves nothing then.
    /// </summary>
    SteamVR_Controller.Device controller;
    InteractUse myInteract;
    public float navMeshLimitDistance = 0.5f;
    /// <summary>
    /// Records areas already added so that each area's bit enters navMeshMask only once.
    /// </summary>
    List<int> allowedAreas = new List<int>();
    /// <summary>
    /// Bit mask of searchable NavMesh areas. It starts with only bit 0, area 0, set.
    /// </summary>
    int navMeshMask = 1;
    public float speed = 1.0f;
    GameObject head;
    Vector3 navmeshoffset = new Vector3(0, 0, 0);
    // Start is called before the first frame update
    void Start()
    {
        head = GetComponentInChildren<headFinder>().gameObject;

        NavMeshHit hit;

        // Looks for the NavMesh within navMeshLimitDistance of the rig origin, using the current
        // area mask.
        if (NavMesh.SamplePosition(transform.position, out hit, navMeshLimitDistance, navMeshMask))
        {
            //Has a valid position to replace

            navmeshoffset = hit.position - transform.position;
        }
    }
    public void TestOption()
    {
        StartCoroutine(delayedTest());
    }
    /// <summary>
    /// Waits one frame plus one second before reading "dpadmove". A value of 1 enables the
    /// component, which runs OnEnable; any other value leaves enabled unchanged.
    /// </summary>
    IEnumerator delayedTest()
    {
        yield return null;

        yield return new WaitForSeconds(1.0f);

        int result = PlayerPrefs.GetInt("dpadmove", 0);
        if (result == 1)
        {
            enabled = true;
        }

    }
    private void OnEnable()
    {
        // Caches the first child InteractUse with isLeft set. Touched does the same lookup, so
        // either may run first.
        if (myInteract == null)
        {
            InteractUse[] uses = GetComponentsInChildren<InteractUse>();

            foreach (InteractUse x in uses)
            {
                if (x.isLeft)
                {
                    myInteract = x;
                    break;
                }
            }
        }
        myInteract.allowTeleport = false;

    }
    private void OnDisable()
    {
        myInteract.allowTeleport = true;
    }
    // Update is called once per frame
    void Update()
    {
        if (controller != null)
        {

            Vector2 dir = controller.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0);
            // A dead zone of 0.2 per axis, followed by normalizing, gives a unit direction, so
            // speed does not depend on how far the pad is pressed. For example, (0.5, 0.1) becomes
            // (0.5, 0) and then (1, 0). An all-zero input stays zero, so the rig does not move.
            if (Mathf.Abs(dir[0]) < 0.2f) dir[0] = 0;
            if (Mathf.Abs(dir[1]) < 0.2f) dir[1] = 0;
            dir.Normalize();
            Vector3 newPos;
            newPos = new Vector3();
            newPos.x = dir.x;
            newPos.y = 0;
            newPos.z = dir.y;


            // Turns the pad direction into the controller's facing, then drops the vertical part
            // and renormalizes so that tilting the controller does not slow the walk.
            newPos = myInteract.transform.TransformDirection(newPos);
            newPos.y = 0;
            newPos.Normalize();
            Vector3 targetPos = transform.position + newPos * Time.deltaTime * speed;
            Vector3 targetPosFar = transform.position + newPos * Time.deltaTime * speed * 5;
            // The probes start at the head, which can stand apart from the rig origin, and are set
            // to rig height less the height adjustment, where the mesh is.
            Vector3 moveAtempt = head.transform.position + newPos * Time.deltaTime * speed;
            // A second probe five steps ahead lets movement continue where the one-step probe
            // finds no NavMesh nearby.
            Vector3 moveAtemptFar = head.transform.position + newPos * Time.deltaTime * speed * 5;

            moveAtemptFar.y = transform.position.y - Singleton<NetworkManager>.instance.heightAdjust;
            moveAtempt.y = transform.position.y - Singleton<NetworkManager>.instance.heightAdjust;


            NavMeshHit hit;

            //Start at old position check where they want to move
            NavMeshHit hit2;
            // Because || short-circuits, the far probe runs only when the near one fails. In that
            // case hit.hit is false, so the rig moves horizontally but keeps its height.
            if (NavMesh.SamplePosition(moveAtempt, out hit, navMeshLimitDistance, navMeshMask) || NavMesh.SamplePosition(moveAtemptFar, out hit2, navMeshLimitDistance, navMeshMask))
            {
                if (hit.hit)
                {
                    // Places the rig heightAdjust above the NavMesh point found under the near
                    // probe.
                    targetPos.y = hit.position.y + Singleton<NetworkManager>.instance.heightAdjust;
                }

                // targetPos is taken from the rig origin, while the probes were taken from the
                // head. The step length is the same for both.
                transform.position = targetPos;
            }

        }
    }

    public void Touched()
    {
        if (myInteract == null)
        {
            InteractUse[] uses = GetComponentsInChildren<InteractUse>();

            foreach (InteractUse x in uses)
            {
                if (x.isLeft)
                {
                    myInteract = x;
                    break;
                }
            }
        }
        controller = myInteract.getDevice;
    }
    public void Untouched()
    {
        controller = null;
    }
    /// <summary>
    /// Looks up the area index by name and ignores names already added. Area 0 is already in the
    /// mask from its starting value of 1, so only other areas add their bit.
    /// </summary>
    public void allowArea(string name)
    {
        int area = NavMesh.GetAreaFromName(name);
        if (allowedAreas.Contains(area)) return;


        allowedAreas.Add(area);
        if (area != 0)
        {
            navMeshMask += (1 << area);
        }

    }
}
