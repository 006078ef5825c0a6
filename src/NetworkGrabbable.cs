/*
 * Keeps a physics object's grab state and motion in step across players. Each message packs a
 * short event code and a 12-float pose, and goes out through the NetworkObject base. Local grab,
 * release, reset and collision events call the send methods, and parse applies the same codes when
 * they arrive from others: 0 and 1 grab, 2 and 3 release, 4 carries only a pose, and 5 resets.
 * Even codes mean the left hand. grabbingObj marks a grab on this client and outranks remote
 * updates, while sendCollisionUpdates opens a five-second window after a release in which
 * collisions broadcast the pose.
 */
using UnityEngine;

public class NetworkGrabbable : NetworkObject
{

    /// <summary>
    /// Cached child colliders, switched off while another player holds the object; updateColliders
    /// refetches them if the children change.
    /// </summary>
    Collider[] colls;
    Rigidbody rb;
    int floatSize;
    int shortSize;
    int dataBytesSize;
    bool sendCollisionUpdates = false;

    GameObject grabbingObj;

    InteractableObject myInt;

    // Start is called before the first frame update
    void Start()
    {
        myInt = GetComponent<InteractableObject>();
        colls = GetComponentsInChildren<Collider>();
        rb = GetComponent<Rigidbody>();
        // Wire layout is a 2-byte code followed by 12 floats, so 2 + 48 = 50 bytes per message.
        floatSize = 12 * sizeof(float);
        shortSize = sizeof(short);
        dataBytesSize = shortSize + floatSize;
        setID();
    }

    //sends serialized data to all players to setup that a player has grabbed this object
    public void sendGrab(GameObject obj, bool left = false)
    {
        myInt.isDirty = true;
        grabbingObj = obj;
        short[] shortTarget = new short[1];
        float[] floatTarget = getTransformData();
        // Code 0 is a left-hand grab and 1 a right-hand grab; parse reads any even code as the
        // left hand.
        shortTarget[0] = 0;
        if (!left)
        {
            shortTarget[0] = 1;
        }
        byte[] tempTarget = new byte[dataBytesSize];
        System.Buffer.BlockCopy(shortTarget, 0, tempTarget, 0, shortSize);
        System.Buffer.BlockCopy(floatTarget, 0, tempTarget, shortSize, floatSize);
        sendUpdate(tempTarget);
    }

    //sends serialized data to all players to setup that a player has released this object
    public void sendRelease(GameObject obj, bool left = false)
    {
        // Clearing the local holder first lets parse accept remote updates for this object again.
        grabbingObj = null;
        short[] shortTarget = new short[1];
        float[] floatTarget = getTransformData();
        shortTarget[0] = 2;
        if (!left)
        {
            shortTarget[0] = 3;
        }
        byte[] tempTarget = new byte[dataBytesSize];
        System.Buffer.BlockCopy(shortTarget, 0, tempTarget, 0, shortSize);
        System.Buffer.BlockCopy(floatTarget, 0, tempTarget, shortSize, floatSize);
        sendUpdate(tempTarget);

        // For 5 seconds after the release, every collision sends a fresh pose so others see where
        // the object lands; stopCollisionUpdates closes the window.
        sendCollisionUpdates = true;
        Invoke("stopCollisionUpdates", 5.0f);
    }

    public void sendTransform()
    {
        short[] shortTarget = new short[1];
        float[] floatTarget = getTransformData();
        shortTarget[0] = 4;
        byte[] tempTarget = new byte[dataBytesSize];
        System.Buffer.BlockCopy(shortTarget, 0, tempTarget, 0, shortSize);
        System.Buffer.BlockCopy(floatTarget, 0, tempTarget, shortSize, floatSize);
        sendUpdate(tempTarget);
    }

    public void resetItem()
    {
        short[] shortTarget = new short[1];
        float[] floatTarget = getTransformData();
        shortTarget[0] = 5;
        byte[] tempTarget = new byte[dataBytesSize];
        System.Buffer.BlockCopy(shortTarget, 0, tempTarget, 0, shortSize);
        System.Buffer.BlockCopy(floatTarget, 0, tempTarget, shortSize, floatSize);
        sendUpdate(tempTarget);
        // Receivers answer a code 5 message with forceReset instead of taking its pose, so a code
        // 4 message follows to carry where the item now is.
        sendTransform();
    }

    public override void parse(ulong senderid, byte[] msg)
    {
        // A message shorter than the 50-byte layout is dropped whole.
        if (msg.Length < dataBytesSize)
        {
            return;
        }
        short[] shortTarget = new short[1];
        System.Buffer.BlockCopy(msg, 0, shortTarget, 0, shortSize);
        float[] floatTarget = new float[12];
        System.Buffer.BlockCopy(msg, shortSize, floatTarget, 0, floatSize);
        // Any incoming message ends this client's post-release collision broadcasting, leaving the
        // sender's pose in charge.
        sendCollisionUpdates = false;

        //is grabbed locally, make sure to not move around our grabbed item
        if (grabbingObj && shortTarget[0] != 5){
            myInt.ForceRelease();
            return;
        }
        playerWrapper wrap = PlayerManager.instance.GetPlayer(senderid);
        // Example: code 3 gives 3 % 2 = 1, so left is false and the sender's right hand releases.
        bool left = (shortTarget[0] % 2) == 0;
        if (shortTarget[0] < 2) //we are a grab update
        {
            if (wrap){
                wrap.grab(gameObject, left);
            }
            myInt.networkGrabbed = true;
            myInt.isDirty = true;
            // A remotely held object becomes kinematic with gravity and colliders off, so local
            // physics and touch don't fight the sender's pose.
            myInt.StopTouching();
            foreach (Collider g in colls){
                g.enabled = false;
            }
            rb.useGravity = false;
            rb.isKinematic = true;
            myInt.OnPickup.Invoke();
        }
        else if (shortTarget[0] < 4)//we are a release update
        {
            if (wrap){
                wrap.release(gameObject, left);
            }
            
            foreach (Collider g in colls){
                g.enabled = true;
            }
            myInt.networkGrabbed = false;
            rb.useGravity = true;
            rb.isKinematic= false;
        }
        // A reset applies none of the sent floats; codes 0 to 4 all end by applying the sent
        // position, rotation and velocities.
        if (shortTarget[0] == 5)
        {
            myInt.forceReset(true);
        }
        else{
            setTransformData(floatTarget);
        }
        
    }

    /// <summary>
    /// Releases the given player's right hand and restores physics on this client only; it sends
    /// nothing and leaves grabbingObj unchanged.
    /// </summary>
    public void forceRelease(playerWrapper player)
    {
        player.release(gameObject, false);
        foreach (Collider g in colls){
            g.enabled = true;
        }
        myInt.networkGrabbed = false;
        rb.useGravity = true;
        rb.isKinematic = false;
    }

    float[] getTransformData(){
        float[] tempTrans = new float[12];
        tempTrans[0] = transform.position.x;
        tempTrans[1] = transform.position.y;
        tempTrans[2] = transform.position.z;
        // Euler angles are in degrees, and setTransformData rebuilds the rotation from them with
        // Quaternion.Euler.
        tempTrans[3] = transform.rotation.eulerAngles.x;
        tempTrans[4] = transform.rotation.eulerAngles.y;
        tempTrans[5] = transform.rotation.eulerAngles.z;
        tempTrans[6] = rb.velocity.x;
        tempTrans[7] = rb.velocity.y;
        tempTrans[8] = rb.velocity.z;
        tempTrans[9] = rb.angularVelocity.x;
        tempTrans[10] = rb.angularVelocity.y;
        tempTrans[11] = rb.angularVelocity.z;
        return tempTrans;
    }

    void setTransformData(float[] data){
        Quaternion temprot = Quaternion.Euler(new Vector3(data[3], data[4],data[5]));
        transform.position = new Vector3(data[0],data[1],data[2]);
        transform.rotation = temprot;
        rb.velocity = new Vector3(data[6],data[7],data[8]);
        rb.angularVelocity = new Vector3(data[9], data[10], data[11]);
    }

    private void OnCollisionEnter(Collision col)
    {
        // During the post-release window every contact is broadcast; otherwise only contact with
        // an object this client is holding triggers a send.
        if (sendCollisionUpdates){
            sendTransform();
            return;
        }
        NetworkGrabbable netg = col.gameObject.GetComponent<NetworkGrabbable>();
        if (netg && netg.isGrabbedLocally())
        {
            sendTransform();
        }
    }

    void stopCollisionUpdates(){
        sendCollisionUpdates = false;
    }

    public bool isGrabbedLocally()
    {
        return grabbingObj != null;
    }

    public void updateColliders()
    {
        colls = GetComponentsInChildren<Collider>();
    }
}
