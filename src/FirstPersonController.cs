/*
 * Runs a first-person player. The local instance reads input each frame to look around, drive the
 * options menu, crouch, toggle the flashlight and hints, and grab, inspect or use
 * InteractableGeneric objects. Remote instances switch off their camera, listeners, crosshair and
 * controller in Start, and then skip Update and FixedUpdate entirely. FixedUpdate moves the
 * CharacterController and casts a ray from the main camera to choose the touched object, which the
 * grab and use calls in Update then act on. Grab, use and inspect state lives in paired flags and
 * script references that the start and stop methods set and clear together.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(AudioSource))]
public class FirstPersonController : MonoBehaviour, IPlayer
{
    [SerializeField] private bool m_IsWalking;
    [SerializeField] private float m_WalkSpeed;
    [SerializeField] private float m_RunSpeed;

	/// <summary>
	/// Gates all input, movement and camera setup. When false, Start disables this instance's
	/// camera, listeners and controller, and Update and FixedUpdate return at once.
	/// </summary>
	public bool isLocalPlayer;

	public GameObject Avatar;

	/// <summary>
	/// The held object jumps here when inspection starts, and zoom slides it from here toward the
	/// camera.
	/// </summary>
	public Transform inspectingTransform;

	/// <summary>
	/// Passed to lock-rotation interactables as the object using them. Update orbits it with the
	/// mouse, and stopUsing restores the local pose saved in Start.
	/// </summary>
	public Transform driveTransform;

	public GameObject optionsMenuPrefab;
	/// <summary>
	/// Whether this object is active decides if Update sends input to the menu or to gameplay.
	/// </summary>
	private GameObject optionsMenu;
	private OptionsMenu omc;

	private GameObject hintObj;

	/// <summary>
	/// Reads and writes the field of view of whichever camera is tagged MainCamera.
	/// </summary>
	public float fov
	{
		get
		{
			return Camera.main.fieldOfView;
		}
		set
		{
			Camera.main.fieldOfView = value;
		}
	}

	public int motionblur
	{
		get
		{
			return 0;
		}
		set { }
	}

	/// <summary>
	/// Used by the 5-unit look raycast in FixedUpdate, and hits every layer except 2, 5 and 8.
	/// </summary>
	public LayerMask UseMask = ~(1 << 2 | 1 << 5 | 1 << 8);

	[SerializeField] private float m_JumpSpeed;
    [SerializeField] private float m_StickToGroundForce;
    [SerializeField] private float m_GravityMultiplier;
    /// <summary>
    /// Turns the body and camera from mouse input and owns the cursor lock. Start saves its X
    /// sensitivity as the base for setSensitivity.
    /// </summary>
    [SerializeField] private MouseLook m_MouseLook;

    private Camera m_Camera;
    private bool m_Jump;
    private float m_YRotation;
    private Vector2 m_Input;
    /// <summary>
    /// Velocity kept between physics steps. x and z are rebuilt from input on each step, while y
    /// builds up gravity or is set to the jump speed or the stick-to-ground force.
    /// </summary>
    private Vector3 m_MoveDir = Vector3.zero;
    private CharacterController m_CharacterController;
    private CollisionFlags m_CollisionFlags;
    /// <summary>
    /// The grounded state from the previous Update, compared with the current one to detect landing
    /// and walking off an edge.
    /// </summary>
    private bool m_PreviouslyGrounded;
    private bool m_Jumping;
    public AudioClip m_JumpSound;
    public AudioClip m_LandSound;
    private AudioSource m_AudioSource;

	/// <summary>
	/// touchingObject is whatever the last look raycast hit, replaced on each physics step.
	/// grabbingObject is the item parented to the hand until stopGrabbing.
	/// </summary>
	private GameObject touchingObject;
	private InteractableGeneric touchingObjectScript;
	private InteractableGeneric grabbingObjectScript;
	private InteractableGeneric usingObjectScript;
	private GameObject grabbingObject;

	private bool isGrabbing = false;
	private bool isUsing = false;
	/// <summary>
	/// isUsingLockRot makes Update orbit driveTransform instead of turning the view. isUsingGrabbed
	/// marks that the used object is the held one, so dropping it also ends its use.
	/// </summary>
	private bool isUsingLockRot = false;
	private bool isUsingGrabbed = false;
	private bool isInspecting = false;

	/// <summary>
	/// Zoom step, from 0 to zoomDoF. Each step moves the inspected object zoomSpeed units toward
	/// the camera, so the full 10 steps span 1 unit.
	/// </summary>
	private int zoomCurrent = 0;
	float inspecctRotateSpeed = 90;
	float zoomSpeed = 0.1f;
	int zoomDoF = 10;
	/// <summary>
	/// Lets a held pad direction move the menu selection once per push instead of once per frame.
	/// </summary>
	bool dpadflag = true;

	bool crouching;
	private GameObject cameraObject;
	private Camera cam;
	/// <summary>
	/// Both positions come from the camera's starting local position; the crouched one only changes
	/// y, to 0.1.
	/// </summary>
	private Vector3 crouchedPos;
	private Vector3 standingPos;

	float originalSensitivity;

	Transform handTransform;
	public GameObject myFlashlight;

	/// <summary>
	/// The drive's pose before any use moves it, restored by stopUsing.
	/// </summary>
	Vector3 originalDrivePosition;
	Quaternion originalDriveRotation;

	CrossHair myCrosshair;

	/// <summary>
	/// The crosshair look from Start, restored when a lock-rotation use swaps in the arrow
	/// textures.
	/// </summary>
	Texture2D originalcrosshair;
	float originalCrosshairBaseScale;
	public Texture2D arrowUpDown;
	public Texture2D arrowLeftRight;

	/// <summary>
	/// When false, FixedUpdate neither reads movement input nor calls Move. Gravity and jumping
	/// still change m_MoveDir, and the look raycast still runs.
	/// </summary>
	public bool moving = true;

	private void OnDisable()
    {
        // Only the local player holds the cursor; a remote avatar going away leaves it alone.
        if (isLocalPlayer)
        {
            m_MouseLook.SetCursorLock(false);
        }
    }

    // Use this for initialization
    private void Start()
    {
		// -1 means no saved value, in which case the camera keeps its current FOV; otherwise the
		// saved FOV is applied.
		float playerPrefsFOV = PlayerPrefs.GetFloat("fov", -1);
		if(playerPrefsFOV == -1)
		{
			playerPrefsFOV = fov;
		}
		else
		{
			fov = playerPrefsFOV;
		}
		motionblur = PlayerPrefs.GetInt("motionBlur", 0);

		// These lookups run for every instance, so a missing handFinder or CrossHair child throws
		// here before the local or remote setup below.
		handTransform = GetComponentInChildren<handFinder>().transform;
		myCrosshair = GetComponentInChildren<CrossHair>();
		originalcrosshair = myCrosshair.crosshairTexture;
		originalCrosshairBaseScale = myCrosshair.baseScale;

		if (isLocalPlayer)
		{
			// Includes inactive children, and PlayVideo later activates this object.
			myVidPlayer = gameObject.GetComponentInChildren<VideoPlayer>(true);

			cam = Camera.main;

			// Standing keeps the camera's start position, and crouching keeps its x and z but sets
			// y to 0.1.
			cameraObject = GetComponentInChildren<Camera>().gameObject;
			crouchedPos = cameraObject.transform.localPosition;
			crouchedPos.y = 0.1f;
			standingPos = cameraObject.transform.localPosition;

			Avatar.SetActive(false);

			// The menu is spawned under the player, and both lookups include inactive children so
			// the menu and hint objects can start hidden.
			GameObject options = Instantiate(optionsMenuPrefab,transform);
			omc = options.GetComponentInChildren<OptionsMenu>(true);
			optionsMenu = omc.GetGameObject();

			hintObj = options.GetComponentInChildren<hintGetter>(true).gameObject;
			// The video and room music hooks are added only when a GameManager exists; without
			// one, PlayVideo is not subscribed here.
			if(Singleton<GameManager>.instance)
			{
				Singleton<GameManager>.instance.eventsConfig.OnPlayVideo.AddListener(PlayVideo);
				if (Singleton<GameManager>.instance.roomConfig.RoomMusic)
				{
					Instantiate(Singleton<GameManager>.instance.roomConfig.RoomMusic,transform);
				}
			}

			// Saved before any use can move the drive.
			originalDrivePosition = driveTransform.localPosition;
			originalDriveRotation = driveTransform.localRotation;

			m_CharacterController = GetComponent<CharacterController>();
			m_CharacterController.enabled = true;
			m_Camera = Camera.main;
			m_Jumping = false;
			m_AudioSource = GetComponent<AudioSource>();

			m_MouseLook.Init(transform, m_Camera.transform);
			originalSensitivity = m_MouseLook.XSensitivity;
		}
		else
		{
			// With these off, only the local player's camera renders, only its listeners hear, and
			// only its controller collides.
			GetComponentInChildren<Camera>().enabled = false;
			GetComponentInChildren<FMODUnity.StudioListener>().enabled = false;
			GetComponentInChildren<AudioListener>().enabled = false;
			GetComponentInChildren<CharacterController>().enabled = false;

			if (myCrosshair)
			{
				myCrosshair.enabled = false;
			}

			// Without a GameManager, a remote avatar is hidden in any scene other than scene 0.
			if (!Singleton<GameManager>.instance && Singleton<NetworkManager>.instance.currScene != 0)
			{
				Avatar.SetActive(false);
			}
		}
    }

	public void hideAvatar()
	{
		Avatar.SetActive(false);
	}

	public void showAvatar()
	{
		Avatar.SetActive(true);
	}

    // Update is called once per frame
    private void Update()
    {
		if (!isLocalPlayer)
		{
			return;
		}

		// Mouse look is routed by mode. While inspecting, it spins the held object around its own
		// centre, about the camera's right and up axes, at twice the mouse rate. While using a
		// lock-rotation object, it orbits driveTransform. Otherwise the view turns, unless the
		// menu is open.
		if (isInspecting)
		{
			// Camera realtive Rotate Code
			float Xaxis = Input.GetAxis("Mouse X") * 2;
			float Yaxis = Input.GetAxis("Mouse Y") * 2;

			grabbingObject.transform.RotateAround(grabbingObject.transform.position, cam.transform.right, Yaxis * Time.deltaTime * inspecctRotateSpeed);

			grabbingObject.transform.RotateAround(grabbingObject.transform.position, cam.transform.up, -Xaxis * Time.deltaTime * inspecctRotateSpeed);
		}
		else if (isUsingLockRot)
		{
			float Xaxis = Input.GetAxis("Mouse X");
			float Yaxis = Input.GetAxis("Mouse Y");

			// The pivot sits half a unit above the camera, so the drive moves along an arc around
			// that point rather than turning in place.
			Vector3 pos = cam.transform.position;
			pos.y += 0.5f;
			driveTransform.RotateAround(pos, cam.transform.right, (-Yaxis) * Time.deltaTime * inspecctRotateSpeed);
			driveTransform.RotateAround(pos, cam.transform.up, (Xaxis) * Time.deltaTime * inspecctRotateSpeed);
		}
		else if (!optionsMenu.activeSelf)
		{
			RotateView();
		}

		// While the menu is open, or on the frame Pause is pressed, input goes to the menu and the
		// gameplay branch below is skipped.
		if(optionsMenu.activeSelf || Input.GetButtonDown("Pause"))
		{
			if(Input.GetButtonDown("Pause"))
			{
				// Reads the menu state before the toggle. Opening the menu passes false to free
				// the cursor, and closing it passes true.
				m_MouseLook.SetCursorLock(optionsMenu.activeSelf);
				optionsMenu.SetActive(!optionsMenu.activeSelf);
				myCrosshair.HideCursor = optionsMenu.activeSelf;
			}

			// Re-arms dpadflag once both pad axes are at rest. In the checks below, && binds
			// tighter than ||, so arrow keys act on every press while a pad axis acts only when
			// the flag is set. Either one then clears the flag.
			if (Input.GetAxis("Up") == 0 && Input.GetAxis("Right") == 0)
			{
				dpadflag = true;
			}

			//Switch Options
			if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetAxisRaw("Up") > 0 &&
				dpadflag)
			{
				omc.Up();
				dpadflag = false;
			}
			else if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetAxisRaw("Up") < 0 &&
				dpadflag)
			{
				omc.Down();
				dpadflag = false;
			}
			else if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetAxisRaw("Right") < 0 &&
				dpadflag)
			{
				omc.Left();
				dpadflag = false;
			}
			else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetAxisRaw("Right") > 0 &&
				dpadflag)
			{
				omc.Right();
				dpadflag = false;
			}

			if(Input.GetButtonDown("Use"))
			{
				omc.Use();
			}

			if (Input.GetButtonDown("Unuse"))
			{
				omc.Unuse();
			}
		}
        else
        {
            //Zoom
            if (isInspecting && isGrabbing)
            {
                // These roll the inspected object about the camera's forward axis, one button for
                // each direction.
                if (Input.GetButton("InspectRotateLeft"))
                {
                    grabbingObject.transform.RotateAround(grabbingObject.transform.position, Camera.main.transform.forward, inspecctRotateSpeed * Time.deltaTime);
                }

                if (Input.GetButton("InspectRotateRight"))
                {

                    grabbingObject.transform.RotateAround(grabbingObject.transform.position, -Camera.main.transform.forward, inspecctRotateSpeed * Time.deltaTime);
                }

                // Scroll values within ±0.05 are ignored; each wheel event beyond that moves the
                // zoom by a single step.
                if (Input.GetAxis("Mouse ScrollWheel") > 0.05f)
                {
                    zoomIn();
                }
                else if (Input.GetAxis("Mouse ScrollWheel") < -0.05f)
                {
                    zoomOut();
                }
            }

            if (Input.GetButtonDown("Inspect") && isGrabbing)
            {
                if (!isInspecting)
                {
                    startInspecting();
                }
                else
                {
                    stopInspecting();
                }
            }

            // The primary press tries to grab, and startGrabbing falls back to startUsing when
            // nothing grabbable is touched. Releasing the button ends any use.
            if (Input.GetMouseButtonDown(0) || Input.GetButtonDown("Use"))
            {
                startGrabbing();
            }

            if (Input.GetMouseButtonUp(0) || Input.GetButtonUp("Use"))
            {
                stopUsing();
            }

            // forceTryTouching makes secondary use target the touched object even while a usable
            // object is held.
            if (Input.GetButtonDown("SecondaryUse"))
            {
                startUsing(true);
            }

            if (Input.GetButtonUp("SecondaryUse"))
            {
                stopUsing();
            }

            // Dropping while inspecting first leaves inspection with dropInstant, so the object is
            // released where it is instead of being moved back to the hand.
            if (Input.GetMouseButtonDown(1) || Input.GetButtonDown("Unuse"))
            {
                if (isGrabbing)
                {
                    if (isInspecting)
                    {
                        stopInspecting(true);
                        stopGrabbing();
                    }
                    else
                    {
                        stopGrabbing();
                    }
                }
            }

            // Inspect doubles as the flashlight key when nothing is held.
            if (Input.GetButtonDown("Flashlight") || (grabbingObject == null && Input.GetButtonDown("Inspect")))
            {
	            toggleFlashlight();
            }

            if (Input.GetButtonDown("Crouch"))
            {
                crouching = !crouching;
                if(crouching)
                {
                    cameraObject.transform.localPosition = crouchedPos;
                }
                else
                {
                    cameraObject.transform.localPosition = standingPos;
                }
            }

			// The hint panel toggles only when a GameManager exists.
			if (Singleton<GameManager>.instance)
			{
				if (Input.GetKeyDown(KeyCode.H) || Input.GetButtonDown("Hint"))
				{
					hintObj.SetActive(!hintObj.activeSelf);
				}
			}
		}

		// Runs whether or not the menu is open. On landing, vertical speed is zeroed and jumping
		// ends. On stepping off a ledge without jumping, y is zeroed so the fall starts from rest
		// instead of carrying the stick-to-ground force.
		if (!m_PreviouslyGrounded && m_CharacterController.isGrounded)
        {
            PlayLandingSound();
            m_MoveDir.y = 0f;
            m_Jumping = false;
        }
        if (!m_CharacterController.isGrounded && !m_Jumping && m_PreviouslyGrounded)
        {
            m_MoveDir.y = 0f;
        }

        m_PreviouslyGrounded = m_CharacterController.isGrounded;
    }

    /// <summary>
    /// Does nothing if already using. The target is the held object if it is usable and
    /// forceTryTouching is false; otherwise it is the touched object if that one is usable.
    /// Lock-rotation targets get driveTransform as their user and swap in a small arrow crosshair,
    /// up-down when UpDown is set. Other targets get the hand.
    /// </summary>
    void startUsing(bool forceTryTouching = false)
    {
	    if (!isUsing)
	    {
		    if (!forceTryTouching && isGrabbing && grabbingObjectScript.isUsable)
		    {
			    isUsing = true;
			    // Set only in this branch, so stopGrabbing ends use only when the held object
			    // itself was being used.
			    isUsingGrabbed = true;
			    usingObjectScript = grabbingObjectScript;

			    if (usingObjectScript.isLockRotation)
			    {
					isUsingLockRot = true;
				    myCrosshair.baseScale = 0.01f;
				    myCrosshair.crosshairTexture = arrowLeftRight;
				    if(usingObjectScript.UpDown)
				    {
					    myCrosshair.crosshairTexture = arrowUpDown;
				    }
				    usingObjectScript.StartUsing(driveTransform.gameObject);
			    }
			    else
			    {
				    usingObjectScript.StartUsing(handTransform.gameObject);
			    }
		    }
		    else if (touchingObjectScript != null && touchingObjectScript.isUsable)
		    {
			    isUsing = true;

			    usingObjectScript = touchingObjectScript;

				if (usingObjectScript.isLockRotation)
				{
					isUsingLockRot = true;
					myCrosshair.baseScale = 0.01f;
					myCrosshair.crosshairTexture = arrowLeftRight;
					if (usingObjectScript.UpDown)
					{
						myCrosshair.crosshairTexture = arrowUpDown;
					}
					usingObjectScript.StartUsing(driveTransform.gameObject);
				}
				else
				{
					usingObjectScript.StartUsing(handTransform.gameObject);
				}
		    }
	    }
    }

	/// <summary>
	/// Grabbing needs a touched object with a grabbable script and nothing already held. If those
	/// checks fail, it tries to use the object instead. A touched object marked networkGrabbed is
	/// neither grabbed nor used.
	/// </summary>
	void startGrabbing()
    {
        if (touchingObject != null && touchingObjectScript != null && touchingObjectScript.isGrabbable && !isGrabbing)
        {
			if (!touchingObjectScript.networkGrabbed)
			{
				touchingObjectScript.StopTouching();
				touchingObject.transform.parent = handTransform;
				touchingObject.transform.position = handTransform.position;
				// Resetting the rotation, facing the camera and then zeroing the local z roll
				// leaves the item turned toward the player but upright.
				touchingObject.transform.rotation = Quaternion.identity;

				touchingObject.transform.LookAt(Camera.main.transform.position);
				Vector3 rotation = touchingObject.transform.localRotation.eulerAngles;
				rotation.z = 0;
				touchingObject.transform.localRotation = Quaternion.Euler(rotation);

				isGrabbing = true;
				grabbingObject = touchingObject;
				grabbingObjectScript = touchingObjectScript;
				// Called after all grab state is set.
				grabbingObjectScript.StartGrabbing(handTransform.gameObject);
			}
		}
        else
        {
            startUsing();
        }
    }

	public bool isHoldingItem()
	{
		return grabbingObject != null;
	}

	/// <summary>
	/// Parents and orients ig like startGrabbing, but does not call StartGrabbing on it. It returns
	/// the hand object, or null when any condition fails.
	/// </summary>
	public GameObject forceStartGrabbing(InteractableGeneric ig)
	{
		if (ig != null && !ig.networkGrabbed && ig.isGrabbable && !isGrabbing)
		{
			ig.StopTouching();
			ig.transform.parent = handTransform;
			ig.transform.position = handTransform.position;

			ig.transform.LookAt(Camera.main.transform.position);
			Vector3 rotation = ig.transform.localRotation.eulerAngles;
			rotation.z = 0;
			ig.transform.localRotation = Quaternion.Euler(rotation);
			isGrabbing = true;
			grabbingObject = ig.gameObject;
			grabbingObjectScript = ig;

			return handTransform.gameObject;
		}

		return null;
	}

    /// <summary>
    /// Clears all three use flags and restores driveTransform and the crosshair, whatever kind of
    /// object was used. The object's own StopUsing runs last.
    /// </summary>
    void stopUsing()
    {
        if (isUsing)
        {
	        isUsing = false;
	        isUsingLockRot = false;
	        isUsingGrabbed = false;

			driveTransform.localPosition = originalDrivePosition;
			driveTransform.localRotation = originalDriveRotation;

			myCrosshair.crosshairTexture = originalcrosshair;
			myCrosshair.baseScale = originalCrosshairBaseScale;

			if (usingObjectScript != null)
	        {
		        usingObjectScript.StopUsing();
		        usingObjectScript = null;
	        }
        }
    }

    void stopGrabbing()
    {
        if (isGrabbing && grabbingObjectScript != null)
        {
            // Ending use here means StopUsing runs before StopGrabbing on a held object that is in
            // use.
            if (grabbingObjectScript.isUsable && isUsingGrabbed)
            {
                stopUsing();
            }

            // Unparenting puts the object at the scene root.
            grabbingObject.transform.parent = null;
            isGrabbing = false;
            grabbingObjectScript.StopGrabbing();
			grabbingObject = null;
            grabbingObjectScript = null;
        }
    }
    
    void startInspecting()
    {
        if (isGrabbing)
        {
			myCrosshair.HideCursor = true;

			isInspecting = true;
            grabbingObject.transform.position = inspectingTransform.position;
            grabbingObject.transform.LookAt(Camera.main.transform.position);
			// Zoom starts at the middle step: zoomDoF/2 = 5, which puts the object 0.5 units from
			// inspectingTransform toward the camera.
			zoomCurrent = zoomDoF/2;
			updateZoom();
		}
    }

    void stopInspecting(bool dropInstant = false)
    {
        if (isGrabbing && isInspecting)
        {
	        if (myCrosshair)
	        {
		        myCrosshair.HideCursor = false;
	        }

			isInspecting = false;
            // With dropInstant false, the object goes back to the hand, facing the camera with its
            // z roll removed. With true, it stays where it is for an immediate drop.
            if(!dropInstant)
            {
                grabbingObject.transform.position = handTransform.position;
                grabbingObject.transform.rotation = Quaternion.identity;

                grabbingObject.transform.LookAt(Camera.main.transform.position);
                Vector3 rotation = grabbingObject.transform.localRotation.eulerAngles;
                rotation.z = 0;
                grabbingObject.transform.localRotation = Quaternion.Euler(rotation);
            }
        }
    }

	void zoomIn()
	{
		zoomCurrent ++;
		if(zoomCurrent > zoomDoF)
		{
			zoomCurrent = zoomDoF;
		}

		updateZoom();
	}

	void zoomOut()
	{
		zoomCurrent --;
		if (zoomCurrent < 0)
		{
			zoomCurrent = 0;
		}

		updateZoom();
	}

	void updateZoom()
	{
		grabbingObject.transform.position = inspectingTransform.position;
		// MoveTowards caps the distance, so the object never passes the camera. For example,
		// zoomCurrent 3 places it 0.3 units from inspectingTransform.
		grabbingObject.transform.position = Vector3.MoveTowards(inspectingTransform.position, Camera.main.transform.position, zoomSpeed * zoomCurrent);
	}

	private void PlayLandingSound()
    {
        m_AudioSource.clip = m_LandSound;
        m_AudioSource.Play();
    }

    private void FixedUpdate()
    {
		if(isLocalPlayer)
		{
			if (moving)
			{
				float speed;
				GetInput(out speed);
				// always move along the camera forward as it is the direction that it being aimed at
				Vector3 desiredMove = transform.forward * m_Input.y + transform.right * m_Input.x;

				// get a normal for the surface that is being touched to move along it
				RaycastHit hitInfo;
				// The sphere cast reaches half the controller height below the player to find the
				// ground normal.
				Physics.SphereCast(transform.position, m_CharacterController.radius, Vector3.down, out hitInfo,
								   m_CharacterController.height / 2f, Physics.AllLayers, QueryTriggerInteraction.Ignore);
				// Projecting onto the ground normal keeps movement along slopes. Normalising
				// afterwards gives full walk speed for any non-zero input.
				desiredMove = Vector3.ProjectOnPlane(desiredMove, hitInfo.normal).normalized;

				m_MoveDir.x = desiredMove.x * speed;
				m_MoveDir.z = desiredMove.z * speed;
			}

			// Gravity, jumping, Move and touch detection all pause while inspecting or while the
			// menu is open.
			if (!isInspecting && !optionsMenu.activeSelf)
			{
				if (m_CharacterController.isGrounded)
				{
					// Pushing down with the stick-to-ground force keeps the controller in contact
					// with the ground while grounded.
					m_MoveDir.y = -m_StickToGroundForce;
					if (m_Jump)
					{
						m_MoveDir.y = m_JumpSpeed;
						PlayJumpSound();
						m_Jump = false;
						m_Jumping = true;
					}
				}
				else
				{
					// Gravity builds up on each step while airborne. For example, a multiplier of
					// 2 adds about -9.81 × 2 × 0.02 = -0.39 to y per step at the default gravity
					// and timestep.
					m_MoveDir += Physics.gravity * m_GravityMultiplier * Time.fixedDeltaTime;
				}

				if (moving)
				{
					m_CollisionFlags = m_CharacterController.Move(m_MoveDir * Time.fixedDeltaTime);
				}

				// The previous touch is cleared on every step before the raycast, so an object
				// loses its highlight as soon as the ray leaves it.
				if (touchingObject != null)
				{
					if (touchingObjectScript != null)
					{
						touchingObjectScript.StopTouching();
					}

					touchingObject = null;
					touchingObjectScript = null;
				}

				RaycastHit hit;
				if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 5, UseMask))
				{
					touchingObject = hit.collider.gameObject;
					InteractableGeneric ig = touchingObject.GetComponent<InteractableGeneric>();

					// The held item is never touched. When the ray hits it, touchingObject is set
					// but touchingObjectScript stays null, so grab and use ignore it.
					if (touchingObject != grabbingObject)
					{
						if (ig != null)
						{
							ig.StartTouching();
						}
						else // Find Generic in parent
						{
							// A collider on a child object resolves to the nearest
							// InteractableGeneric up the hierarchy.
							ig = touchingObject.GetComponentInParent<InteractableGeneric>();

							if (ig != null)
							{
								ig.StartTouching();
							}
						}

                    	// touchingObject is then pointed at the object that holds the script, so
                    	// grabbing moves the whole interactable.
                    	touchingObjectScript = ig;

                    	if (ig != null)
                    	{
                        	touchingObject = ig.gameObject;
                    	}
                	}
				}
			}
		}
    }

    private void PlayJumpSound()
    {
        m_AudioSource.clip = m_JumpSound;
        m_AudioSource.Play();
    }

    /// <summary>
    /// Speed is always the walk speed here.
    /// </summary>
    private void GetInput(out float speed)
    {
		// Read input
		float horizontal = Input.GetAxisRaw("Horizontal");
		float vertical = Input.GetAxisRaw("Vertical");
		speed = m_WalkSpeed;

		m_Input = new Vector2(horizontal, vertical);

		// normalize input if it exceeds 1 in combined length:
		if (m_Input.sqrMagnitude > 1)
		{
			// Diagonal input such as (1, 1), with length 1.41, becomes about (0.71, 0.71), so
			// diagonals are no faster.
			m_Input.Normalize();
		}
	}

    private void RotateView()
    {
        m_MouseLook.LookRotation (transform, m_Camera.transform);
    }

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Pushes non-kinematic rigidbodies with an impulse of a tenth of the controller's
        // velocity, applied at the contact point. Nothing is pushed when the last Move reported
        // only a collision below.
        Rigidbody body = hit.collider.attachedRigidbody;
        //dont move the rigidbody if the character is on top of it
        if (m_CollisionFlags == CollisionFlags.Below)
        {
            return;
        }

        if (body == null || body.isKinematic)
        {
            return;
        }
        body.AddForceAtPosition(m_CharacterController.velocity * 0.1f, hit.point, ForceMode.Impulse);
    }

    public Vector3 getOriginalCameraPosition()
    {
        return standingPos;
    }

    public float getSensitivity()
    {
        return m_MouseLook.XSensitivity;
    }

    /// <summary>
    /// Scales both axes from the sensitivity saved in Start, so 0.5 always halves that base value
    /// whatever earlier calls set. getSensitivity returns only the X value.
    /// </summary>
    public void setSensitivity(float percentage)
    {
        m_MouseLook.XSensitivity = originalSensitivity * percentage;
        m_MouseLook.YSensitivity = originalSensitivity * percentage;
    }

    private Vector3 findControllerPosition()
    {
        return Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0, Camera.main.nearClipPlane + 0.1f));
    }

	/// <summary>
	/// Returns an inspected object to the hand first, then drops it. Remote instances ignore the
	/// call.
	/// </summary>
	public void ForceRelease()
	{
		if (isLocalPlayer)
		{
			stopInspecting(false);
			stopGrabbing();
		}
	}

	public void toggleFlashlight()
	{
		myFlashlight.SetActive(!myFlashlight.activeSelf);
	}

	public bool isLocal()
	{
		return isLocalPlayer;
	}

	/// <summary>
	/// Locks the mouse cursor and shows the crosshair.
	/// </summary>
	public void hideCursor()
	{
		m_MouseLook.SetCursorLock(true);
		myCrosshair.HideCursor = false;
	}

	private VideoPlayer myVidPlayer;
	/// <summary>
	/// Activates the video object found in Start. It is subscribed to OnPlayVideo only for the
	/// local player when a GameManager exists.
	/// </summary>
	public void PlayVideo()
	{
		myVidPlayer.gameObject.SetActive(true);
	}

	public void SetVideo(VideoSource toSet)
	{
		myVidPlayer.source = toSet;
	}

    private ulong memberID;
    public ulong getMemberID()
    {
        return memberID;
    }

    public void setMemberID(ulong toSet)
    {
        memberID = toSet;
    }
}
