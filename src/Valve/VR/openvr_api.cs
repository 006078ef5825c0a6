namespace Valve.VR
{
    using System;
#if !UNITY_CLOUD_BUILD
    using AOT;

#endif

    public struct AppOverrideKeys_t
    {
        public System.IntPtr pchKey;
        public System.IntPtr pchValue;
    }

    public struct DriverDirectMode_FrameTiming
    {
        public uint m_nSize;
        public uint m_nNumFramePresents;
        public uint m_nNumMisPresented;
        public uint m_nNumDroppedFrames;
        public uint m_nReprojectionFlags;
    }

    public enum EChaperoneConfigFile
    {
        Live = 1,
        Temp = 2,
    }

    public enum EChaperoneImportFlags
    {
        EChaperoneImport_BoundsOnly = 0x0001,
    }

    public enum ECollisionBoundsStyle
    {
        COLLISION_BOUNDS_STYLE_BEGINNER = 0,
        COLLISION_BOUNDS_STYLE_INTERMEDIATE,
        COLLISION_BOUNDS_STYLE_SQUARES,
        COLLISION_BOUNDS_STYLE_ADVANCED,
        COLLISION_BOUNDS_STYLE_NONE,
        COLLISION_BOUNDS_STYLE_COUNT
    }

    public enum EHiddenAreaMeshType
    {
        k_eHiddenAreaMesh_Standard = 0,
        k_eHiddenAreaMesh_Inverse = 1,
        k_eHiddenAreaMesh_LineLoop = 2,

        k_eHiddenAreaMesh_Max = 3,
    }

    public enum EDeviceActivityLevel
    {
        k_EDeviceActivityLevel_Unknown = -1,
        k_EDeviceActivityLevel_Idle = 0,
        k_EDeviceActivityLevel_UserInteraction = 1,
        k_EDeviceActivityLevel_UserInteraction_Timeout = 2,
        k_EDeviceActivityLevel_Standby = 3,

    }

    public enum EDualAnalogWhich
    {
        k_EDualAnalog_Left = 0,
        k_EDualAnalog_Right = 1,
    }

    public enum EGamepadTextInputLineMode
    {
        k_EGamepadTextInputLineModeSingleLine = 0,
        k_EGamepadTextInputLineModeMultipleLines = 1,
    }

    public enum EGamepadTextInputMode
    {
        k_EGamepadTextInputModeNormal = 0,
        k_EGamepadTextInputModePassword = 1,
        k_EGamepadTextInputModeSubmit = 2,
    }

    public enum ETextureType
    {
        DirectX = 0,
        OpenGL = 1,
        Vulkan = 2,
        IOSurface = 3,
        DirectX12 = 4,
    }
    public enum EColorSpace
    {
        Auto = 0,
        Gamma = 1,
        Linear = 2,
    }

    public struct DistortionCoordinates_t
    {
        public float rfRed0;
        public float rfRed1;
        public float rfGreen0;
        public float rfGreen1;
        public float rfBlue0;
        public float rfBlue1;
    }

    public enum EOverlayDirection
    {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3,

        Count = 4
    }

    public enum ETrackedControllerRole
    {
        Invalid = 0,            // Invalid value for controller type
        LeftHand = 1,           // Tracked device associated with the left hand
        RightHand = 2,          // Tracked device associated with the right hand
    }

    public enum ETrackedDeviceClass
    {
        Invalid = 0,        // the ID was not valid.
        HMD = 1,            // Head-Mounted Displays
        Controller = 2,     // Tracked controllers
        GenericTracker = 3, // Generic trackers, similar to controllers
        TrackingReference = 4, // Camera and base stations that serve as tracking reference points
        DisplayRedirect = 5, // Accessories that aren't necessarily tracked themselves, but may redirect video output from other tracked devices
    }

    public enum ETrackingResult
    {
        Uninitialized = 1,

        Calibrating_InProgress = 100,
        Calibrating_OutOfRange = 101,

        Running_OK = 200,
        Running_OutOfRange = 201,
    }

    public enum ETrackingUniverseOrigin
    {
        TrackingUniverseSeated = 0,			// Poses are provided relative to the seated zero pose
        TrackingUniverseStanding = 1,			// Poses are provided relative to the safe bounds configured by the user
        TrackingUniverseRawAndUncalibrated = 2,		// Poses are provided in the coordinate system defined by the driver.  It has Y up and is unified for devices of the same driver. You usually don't want this one.
    }

    public enum EVRApplicationTransitionState
    {
        VRApplicationTransition_None = 0,
        VRApplicationTransition_OldAppQuitSent = 10,
        VRApplicationTransition_WaitingForExternalLaunch = 11,
        VRApplicationTransition_NewAppLaunched = 20,
    }

    // CameraVideoStreamFrameHeader_t is the metadata that is returned along with the frame buffer returned in PRerieveVideoStreamFrameBuffer.
    // This data returns information about the returned frame in addition to information that may be needed to interpret the frame data.
    // The most important part of this struct is standingTrackedDevicePose field that contains the pose of the tracked device in world space rendered into this video frame.  Additionally, information about the camera with respect to the head mounted display may also be needed, depending on what kind of information is needed in the video frame.

    public struct CameraVideoStreamFrameHeader_t
    {
        public EVRTrackedCameraFrameType eFrameType;

        public uint nWidth;
        public uint nHeight;
        public uint nBytesPerPixel;
        public uint nFrameSequence;

        public TrackedDevicePose_t standingTrackedDevicePose;
    }

    public struct D3D12TextureData_t
    {
        public System.IntPtr m_pResource;
        public System.IntPtr m_pCommandQueue;
        public uint m_nNodeMask;
    }

    public struct COpenVRContext
    {
        public System.IntPtr m_pVRSystem;
        public System.IntPtr m_pVRChaperone;
        public System.IntPtr m_pVRChaperoneSetup;
        public System.IntPtr m_pVRCompositor;
        public System.IntPtr m_pVROverlay;
        public System.IntPtr m_pVRResources;
        public System.IntPtr m_pVRRenderModels;
        public System.IntPtr m_pVRExtendedDisplay;
        public System.IntPtr m_pVRSettings;
        public System.IntPtr m_pVRApplications;
        public System.IntPtr m_pVRTrackedCamera;
        public System.IntPtr m_pVRScreenshots;
        public System.IntPtr m_pVRDriverManager;
    }
};
