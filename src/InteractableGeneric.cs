/*
 * The base for objects the player can touch, grab or use. Touching toggles outline highlights, and
 * the start and stop hooks are virtual empty or logging methods for subclasses to override. It
 * also stores integer key IDs. FirstPersonController reads isGrabbable, isUsable, isLockRotation
 * and UpDown to decide how the object is handled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InteractableGeneric : MonoBehaviour
{
    public bool isGrabbable;
    public bool isUsable;

    [HideInInspector]
    public bool networkGrabbed;

    public bool isLockRotation;

    [TooltipAttribute("Use only the first mesh for the outline effect")]
    public bool onlyFirstOutline = false;
    protected cakeslice.Outline[] myOutline;

    [HideInInspector]
    public List<int> keyIDs = new List<int>();

    public bool reverse = false;
    
    public bool UpDown = true;

    protected virtual void Awake()
    {
    }

    public virtual void AddKeyID(int keyID)
    {
        keyIDs.Add(keyID);
    }

    /// <summary>
    /// Contains is a linear search, and duplicate IDs added through AddKeyID don't affect the
    /// result.
    /// </summary>
    public virtual bool IsKeyID(int keyID)
    {
        return keyIDs.Contains(keyID);
    }

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {
        
    }

    public virtual void StartTouching()
    {
        // Outline components are created once, on the first touch, and reused after that.
        // onlyFirstOutline puts one on the first child renderer; otherwise every child renderer
        // gets one.
        if (myOutline == null)
        {
            if (onlyFirstOutline)
            {
                myOutline = new cakeslice.Outline[] { GetComponentInChildren<Renderer>().gameObject.AddComponent<cakeslice.Outline>() };
            }
            else
            {
                Renderer[] allRenderers = GetComponentsInChildren<Renderer>();

                myOutline = new cakeslice.Outline[allRenderers.Length];

                for (int i = 0; i < allRenderers.Length; i++)
                {
                    myOutline[i] = allRenderers[i].gameObject.AddComponent<cakeslice.Outline>();
                }
            }
        }

        foreach (cakeslice.Outline outline in myOutline)
        {
            outline.toggleHighlight(true);
        }
    }

    public virtual void StopTouching()
    {
        // Needs StartTouching to have run first, because myOutline stays null until then.
        foreach (cakeslice.Outline outline in myOutline)
        {
            outline.toggleHighlight(false);
        }
    }

    public virtual void StartUsing(GameObject touchingObject)
    {
        
        Debug.Log(name + " was startused");
        
    }

    public virtual void StopUsing()
    {
    }

    public virtual void StartGrabbing(GameObject touchingObject)
    {
        
        Debug.Log(name + " was startgrabbed");
        
    }

    public virtual void StopGrabbing(Vector3 velocity = new Vector3(), Vector3 angularVelocity = new Vector3())
    {
        
        Debug.Log(name + " was stopgrabbed");
        
    }
    
    public virtual void ForceRelease()
    {
    }

    public virtual void ForceStopTouching()
    {

    }

    public virtual void forceReset(bool networked = false)
	{ }

    public virtual void Reset()
    {
        
    }
}
