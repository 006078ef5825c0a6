/*
 * Drives a menu made of groups of ordered elements, where one group's parent object is active at a
 * time and one element in it is highlighted. Up and Down move the highlight and wrap around. Left,
 * Right and Use go to the highlighted element. Unuse hides actualObject from group 0, or else
 * returns to group 0. The warning step stores a reason number through setWarningReason, and
 * WarningOK acts on it before returning to group 0.
 */
using UnityEngine;

public class OptionsMenu : MonoBehaviour{
	[System.Serializable]
	public class UIGroup {
		public GameObject groupParent;
		public UIGroupElement[] orderedElements;
	}
	public UIGroup[] groups;

	private int curGroup;
	private int curElement;

	private FirstPersonController fpc;
    public LayerMask lm;
    public GameObject actualObject;

    public void Init() {

	}

	void Awake () {
		fpc = GetComponentInParent<FirstPersonController>();
	}

	public void Show(){
		SetGroup(0);
	}

    int warningReason = 0;

	public void Hide(){
		// Clearing the reason here means a later WarningOK does nothing unless a reason is set
		// again.
		warningReason = 0;
		if (fpc) {
			fpc.hideCursor();
		}
	}

	public void Use(){
		groups [curGroup].orderedElements [curElement].Trigger ();
	}

	public void SetGroup(int grp){
		// curGroup starts at 0, so the first Show turns group 0 off and then straight back on.
		groups [curGroup].groupParent.SetActive (false);
		curGroup = grp;
		// Every group change restarts at the first element, so a group with an empty
		// orderedElements array throws on the Highlight below.
		curElement = 0;
		groups [curGroup].groupParent.SetActive (true);
		groups [curGroup].orderedElements [curElement].Highlight ();
	}

	public void Setanduse(int toSet, bool toUse = true) {
        
    }

	public void Unuse(){
        
        if (curGroup == 0) {
            actualObject.SetActive(false);
        } else {
            SetGroup(0);
        }
    }

	public void Left(){
		groups [curGroup].orderedElements [curElement].TriggerLeft ();
	}

	public void Right(){
		groups [curGroup].orderedElements [curElement].TriggerRight ();
	}

	public void Up(){
		groups [curGroup].orderedElements [curElement].Dehighlight ();
		// Wraps around: with 4 elements, Up from index 0 goes to index 3, and Down from 3 goes
		// back to 0.
		curElement--;
		if (curElement < 0) {
			curElement = groups [curGroup].orderedElements.Length - 1;
		}
		groups [curGroup].orderedElements [curElement].Highlight ();
	}

	public void Down(){
		groups [curGroup].orderedElements [curElement].Dehighlight ();
		curElement++;
		if (curElement >= groups [curGroup].orderedElements.Length) {
			curElement = 0;
		}
		groups [curGroup].orderedElements [curElement].Highlight ();
	}

	public bool Beingused() {
        return actualObject.activeSelf;
	}

    public GameObject GetGameObject() {
        return actualObject;
    }

	public void SetTopLevelWidth(float xpos, float ypos, float xStart, float height) {
		
	}

    /// <summary>
    /// Starts on the OK choice; WarningSet changes it and WarningUse reads it.
    /// </summary>
    private bool warningSelected = true;

    public void WarningUse() {
        if (warningSelected) {
            WarningOK();
        } else {
            WarningCancel();
        }
    }

    public void WarningSet(bool ok) {
        warningSelected = ok;
    }

    public void WarningCancel() {
        warningReason = 0;
        SetGroup(0);
    }

    public void WarningOK() {
		if (warningReason == 1) {
			NetworkManager.instance.LeaveLobby();
		}
		else if (warningReason == 2) {
			Application.Quit();
		}

        SetGroup(0);
    }

    public void setWarningReason(int reason) {
        warningReason = reason;
    }

    public void RequestHint() {
        if (GameManager.instance) {
            GameManager.instance.requestNewHint();
        }
    }

	public void ResetItems() {
		int totalReset = 0;
		InteractableObject onItem;
        // Only the lobby owner resets items; on other clients the count stays 0 and the log still
        // reports it.
        if (NetworkManager.instance.IsLocalOwner()) {
			foreach (NetworkObject node in NetworkManager.instance.connectedObjects) {
				if (node != null) {
					onItem = node.GetComponent<InteractableObject>();

					if (onItem != null) {
						if (onItem.isGrabbable && onItem.isDirty) {
							onItem.forceReset(false);
							totalReset++;
						}
						onItem = null;
					}
				}
			}
		}
		Debug.LogWarning(totalReset + " objects were reset");
    }
}
