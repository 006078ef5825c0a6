/*
 * Drives hand animations from mouse and keyboard input. Holding G or C while pressing the right
 * mouse button fires a right-hand grab or click trigger, and the left button does the same for the
 * left hand. Each of the four public flags records that a pose is active, so the press trigger
 * fires only once, and releasing that mouse button fires the matching return trigger.
 */
using UnityEngine;

public class AvatarController : MonoBehaviour
{
    Animator _anim;

    public bool rhGrab = false;
    public bool rhClick = false;
    public bool lhGrab = false;
    public bool lhClick = false;

    // Start is called before the first frame update
    void Start()
    {
        _anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // G and C can be held at the same time, so one press may set both grab and click, and a
        // single release of that button then returns both.
        if (Input.GetKey(KeyCode.G) && Input.GetMouseButtonDown(1) && !rhGrab)
        {
            rhGrab = true;
            _anim.SetTrigger("R_H_Trigger_Grab");
        }
        else if (Input.GetMouseButtonUp(1) && rhGrab)
        {
            rhGrab = false;
            _anim.SetTrigger("R_H_Trigger_GrabReturn");
        }

        if (Input.GetKey(KeyCode.C) && Input.GetMouseButtonDown(1) && !rhClick)
        {
            rhClick = true;
            _anim.SetTrigger("R_H_Trigger_Click");
        }
        else if (Input.GetMouseButtonUp(1) && rhClick)
        {
            rhClick = false;
            _anim.SetTrigger("R_H_Trigger_ClickReturn");
        }



        if (Input.GetKey(KeyCode.G) && Input.GetMouseButtonDown(0) && !lhGrab)
        {
            lhGrab = true;
            _anim.SetTrigger("L_H_Trigger_Grab");
        }
        else if (Input.GetMouseButtonUp(0) && lhGrab)
        {
            lhGrab = false;
            _anim.SetTrigger("L_H_Trigger_GrabReturn");
        }

        if (Input.GetKey(KeyCode.C) && Input.GetMouseButtonDown(0) && !lhClick)
        {
            lhClick = true;
            _anim.SetTrigger("L_H_Trigger_Click");
        }
        else if (Input.GetMouseButtonUp(0) && lhClick)
        {
            lhClick = false;
            _anim.SetTrigger("L_H_Trigger_ClickReturn");
        }
    }
}
