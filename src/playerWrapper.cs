/*
 * Wraps one player avatar, local or remote, around the transforms that get synced. In VR these are
 * head, left hand and right hand. Otherwise they are the body and its camera. getData flattens
 * them into floats for P2PManager to send, and setData writes received floats back. construct must
 * run first: it fills those arrays, sizes the grab slots and adds the voice peer that addQueue
 * feeds. grab and release parent objects to a hand and restore them later.
 */
using UnityEngine;

public class playerWrapper : MonoBehaviour {

    GameObject player;

    bool _isVR;

    Transform[] dependancies;
    Transform[] hands;

    GameObject[] grabbed;
    Transform[] previousParents;

    SteamVoiceChatPeer myVoice;

    void Start() {
    }

    //Dependancy Order are body, head, hands.

    public void teleportPlayer(Transform target) {
        // Moves this component's own object, the avatar root, using the global VR mode rather than
        // _isVR.
        Vector3 newPos = target.position;

        if(!NetworkManager.instance.isVR) {
            //No VR we can just add body height to the position.
            newPos.y += 0.5f;
        } else {
            //VR we must first calculate the offset off the new position
            headFinder head = player.GetComponentInChildren<headFinder>();

            //Horizontal offset between head and local body object
            Vector3 dist = head.transform.localPosition;
            // Only the horizontal head offset counts. With the head at local (0.3, 1.7, -0.2) and
            // the target at (5, 0, 5), the root goes to (4.7, 0, 5.2), which puts the head over
            // the target.
            dist.y = 0;

            newPos -= dist;
        }

        gameObject.transform.position = newPos;
    }

    //Give player game object to grab
    public void construct(GameObject p, bool isVR = false, string name = null) {
        player = p;
        _isVR = isVR;

        // One grab slot for non-VR. The VR branch replaces this with two, one per hand.
        grabbed = new GameObject[1];
        previousParents = new Transform[1];

        myVoice = player.AddComponent<SteamVoiceChatPeer>();

        if(_isVR) {
            dependancies = new Transform[3];

            dependancies[0] = player.GetComponentInChildren<headFinder>(true).transform;

            grabbed = new GameObject[2];
            previousParents = new Transform[2];

            hands = new Transform[2];

            handFinder[] handFinders = player.GetComponentsInChildren<handFinder>(true);

            // Sorted so index 0 is always the left hand and 1 the right. The grab and release hand
            // indices and the pose layout depend on this order. At least two handFinder children
            // are needed.
            if(handFinders[0].isLeft) {
                hands[0] = handFinders[0].transform;
                hands[1] = handFinders[1].transform;
            } else {
                hands[0] = handFinders[1].transform;
                hands[1] = handFinders[0].transform;
            }

            dependancies[1] = hands[0].transform;
            dependancies[2] = hands[1].transform;
        } else {
            dependancies = new Transform[2];
            // Non-VR dependancies: 0 is the body root, which carries position and yaw; 1 is the
            // camera, which carries pitch.
            dependancies[0] = player.transform;
            dependancies[1] = player.GetComponentInChildren<Camera>().gameObject.transform;

            hands = new Transform[1];

            handFinder handChild = player.GetComponentInChildren<handFinder>();
            hands[0] = handChild.transform;
        }

        //Send name to child, if required
        if(name != null) {
            playerName playerNameChild = p.GetComponentInChildren<playerName>();

            if(playerNameChild) {
                TextMesh text = playerNameChild.gameObject.GetComponentInChildren<TextMesh>();
                
                if(text) {
                    text.text = name;
                }
            }
        }
    }

    public bool getIsVR() {
        return _isVR;
    }

    //Since we have to network user data, we package it all together as floats and unpack on receive
    public float[] getData() {
        float[] floats = null;

        if(_isVR) {
            // Head, left hand and right hand in that order, each as world position then world
            // Euler angles: 18 floats, 76 bytes once sent.
            floats = new float[18];
            floats[0] = dependancies[0].position.x;
            floats[1] = dependancies[0].position.y;
            floats[2] = dependancies[0].position.z;

            floats[3] = dependancies[0].rotation.eulerAngles.x;
            floats[4] = dependancies[0].rotation.eulerAngles.y;
            floats[5] = dependancies[0].rotation.eulerAngles.z;

            floats[6] = dependancies[1].position.x;
            floats[7] = dependancies[1].position.y;
            floats[8] = dependancies[1].position.z;

            floats[9] = dependancies[1].rotation.eulerAngles.x;
            floats[10] = dependancies[1].rotation.eulerAngles.y;
            floats[11] = dependancies[1].rotation.eulerAngles.z;

            floats[12] = dependancies[2].position.x;
            floats[13] = dependancies[2].position.y;
            floats[14] = dependancies[2].position.z;

            floats[15] = dependancies[2].rotation.eulerAngles.x;
            floats[16] = dependancies[2].rotation.eulerAngles.y;
            floats[17] = dependancies[2].rotation.eulerAngles.z;
        } else {
            // Body position, camera local pitch, then body yaw. Roll and the camera's yaw are not
            // sent.
            floats = new float[5];

            floats[0] = dependancies[0].position.x;
            floats[1] = dependancies[0].position.y;
            floats[2] = dependancies[0].position.z;

            floats[3] = dependancies[1].localRotation.eulerAngles.x;
            floats[4] = dependancies[0].rotation.eulerAngles.y;
        }

        return floats;
    }

    public void setData(float[] pos) {
        /* Format is as follows:
         * 
         * Head
         *     Pos  Pos Pos
         *     Rot  Rot Rot
         * 
         * LeftHand
         *     Pos  Pos Pos
         *     Rot  Rot Rot
         *                                          
         * RightHand                               
         *     Pos  Pos Pos
         *     Rot  Rot Rot
        */

        if(pos == null || dependancies == null || pos.Length < (_isVR ? 18 : 5)) {
            return;
        }

        if(_isVR) {
            Vector3 vec = new Vector3(pos[0], pos[1], pos[2]);

            dependancies[0].position = vec;

            //To euler set and displayed
            Quaternion quat = Quaternion.Euler(new Vector3(pos[3], pos[4], pos[5]));
            dependancies[0].rotation = quat;

            vec = new Vector3(pos[6], pos[7], pos[8]);

            dependancies[1].position = vec;

            quat = Quaternion.Euler(new Vector3(pos[9], pos[10], pos[11]));
            dependancies[1].rotation = quat;

            vec = new Vector3(pos[12], pos[13], pos[14]);

            dependancies[2].position = vec;

            quat = Quaternion.Euler(new Vector3(pos[15], pos[16], pos[17]));
            dependancies[2].rotation = quat;
        } else {
            Vector3 vec = new Vector3(pos[0], pos[1], pos[2]);

            dependancies[0].position = vec;

            // Yaw is set on the body and pitch on the camera locally, the inverse of the non-VR
            // branch of getData.
            Quaternion quat0 = Quaternion.Euler(new Vector3(0, pos[4], 0));
            dependancies[0].rotation = quat0;

            Quaternion quat1 = Quaternion.Euler(new Vector3(pos[3], 0, 0));
            dependancies[1].localRotation = quat1;
        }
    }

    //Release any held objects before Destroy
    private void OnDestroy() {
        for(int i = 0; i < grabbed.Length; i++) {
            // Each held object goes back to the parent it had when grabbed, and then its
            // NetworkGrabbable is told to let go.
            if(grabbed[i]) {
                NetworkGrabbable networkGrabbable = grabbed[i].GetComponent<NetworkGrabbable>();

                grabbed[i].transform.parent = previousParents[i];

                grabbed[i] = null;
                previousParents[i] = null;

                if(networkGrabbable != null) {
                    networkGrabbable.forceRelease(this);
                }
            }
        }

        // Removes the avatar object as well, in case this component is destroyed on its own.
        Destroy(player);
    }

    public void addQueue(ulong packetId, byte[] data, bool isSilence) {
        VoiceChatPacket toAdd = new VoiceChatPacket();
        toAdd.Data = data;
        toAdd.PacketId = packetId;
        // The raw bytes are kept as is. VoiceChatPacket.Decode later reads them as 16-bit samples,
        // so Length bytes give Length/2 samples.
        toAdd.Length = data.Length;
        toAdd.IsSilence = isSilence;
        myVoice.OnNewSample(toAdd);
    }

    //Force player to parent grabbed object to hand object
    public void grab(GameObject toGrab, bool left = false) {
        if(_isVR) {

            // Index 1 is the right hand and 0 the left, matching the order of hands in construct.
            int hand = 1;
            if(left) {
                hand = 0;
            }



            //Release any currently held object
            if(grabbed[hand] != null) {
                NetworkGrabbable networkGrabbable = grabbed[hand].GetComponent<NetworkGrabbable>();

                // Anything already held in this hand is put back under its earlier parent and
                // force-released before the new object takes the slot.
                grabbed[hand].transform.parent = previousParents[hand];

                grabbed[hand] = null;
                previousParents[hand] = null;

                if(networkGrabbable) {
                    networkGrabbable.forceRelease(this);
                }
            }

            grabbed[hand] = toGrab;
            // Saved so a later replacement or OnDestroy can put the object back where it was.
            previousParents[hand] = toGrab.transform.parent;

            //Force grab on object
            toGrab.transform.parent = hands[hand];
        } else {
            //Release any currently held object
            if(grabbed[0] != null) {
                NetworkGrabbable networkGrabbable = grabbed[0].GetComponent<NetworkGrabbable>();

                grabbed[0].transform.parent = previousParents[0];

                grabbed[0] = null;
                previousParents[0] = null;

                if(networkGrabbable) {
                    networkGrabbable.forceRelease(this);
                }
            }

            grabbed[0] = toGrab;
            previousParents[0] = toGrab.transform.parent;

            //Force grab on object
            toGrab.transform.parent = hands[0];
        }
    }

    //Force player to release a grabbed object
    public void release(GameObject toGrab, bool left = false) {
        if(_isVR) {
            int hand = 1;
            if(left) {
                hand = 0;
            }

            // Acts only if this hand holds exactly toGrab. Unlike grab and OnDestroy, it clears
            // the parent to the scene root instead of restoring the saved one.
            if(grabbed[hand] == toGrab) {
                toGrab.transform.parent = null;
                grabbed[hand] = null;
                previousParents[hand] = null;
            }
        } else {
            //Force drop if local in grab system
            player.GetComponentInChildren<FirstPersonController>().ForceRelease();

            if(grabbed[0] == toGrab) {
                toGrab.transform.parent = null;
                grabbed[0] = null;
                previousParents[0] = null;
            }
        }
    }
}
