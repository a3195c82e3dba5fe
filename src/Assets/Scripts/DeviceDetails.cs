/*
 * Detects once, at startup, where the game is running, on which platform and on which device, and
 * from that chooses render quality, the screen-size class and the asset content scale. It also
 * keeps a logical internal resolution in step with the real screen. Make builds the single shared
 * instance in Obj. Its constructor classifies the client location from the editor and
 * operating-system flags, fills the platform-specific fields, then calls UpdateInternalSize. Later
 * window changes go through Resize, which recomputes the aspect ratio and internal size the same
 * way. The rest is read-only properties over that state, plus a static helper that logs hardware
 * capabilities.
 */
using UnityEngine;

/// <summary>
/// Holds device, platform and screen metrics behind a single shared instance; the constructor is
/// private, so Make is the only way to create one.
/// </summary>
public class DeviceDetailsClass
{
    /// <summary>
    /// Null until Make is first called, so callers must call Make before dereferencing it.
    /// </summary>
    static public DeviceDetailsClass Obj;

    /// <summary>
    /// Platform names stored in _platform and screen-size classes stored in _screenSize; IsTouch
    /// and the constructor compare against these exact strings.
    /// </summary>
    public const string FACEBOOK = "Facebook";
    public const string GAMECENTER = "GameCenter";
    public const string IOS = "iOS";
    public const string ANDROID = "Android";
    public const string AMAZON = "Amazon";
    public const string UNKNOWN = "unknown";
    public const string BIG_SCREEN = "BIG";
    public const string SMALL_SCREEN = "SMALL";
    /// <summary>
    /// Client-location codes held in _clientLocation; the ClientLocation properties and
    /// InReleaseMode test for specific codes by equality.
    /// </summary>
    public const uint ON_UNKNOWN_UNAUTHORIZED = 0;
    public const uint ON_LOCAL_DEBUG = 1;
    public const uint ON_REMOTE_DEBUG = 2;
    public const uint ON_IOS_SIMULATOR_DEBUG = 3;
    public const uint ON_IOS_REMOTE_DEBUG = 4;
    public const uint ON_FACEBOOK = 5;
    public const uint ON_IOS_RELEASE = 6;
    public const uint ON_ANDROID_SIMULATOR_DEBUG = 7;
    public const uint ON_ANDROID_REMOTE_DEBUG = 8;
    public const uint ON_ANDROID_RELEASE = 9;
    public const uint ON_AMAZON_REMOTE_DEBUG = 10;
    public const uint ON_AMAZON_RELEASE = 11;
    public const uint ON_UNKNOWN_DESKTOP_SIMULATOR = 12;

    /// <summary>
    /// The full master art size and its exact half (2728 / 2 = 1364, 1536 / 2 = 768).
    /// </summary>
    public const uint MASTER_WIDTH = 2728;
    public const uint MASTER_HEIGHT = 1536;
    public const uint HALF_MASTER_WIDTH = 1364;
    public const uint HALF_MASTER_HEIGHT = 768;

    /// <summary>
    /// Device identifiers for _device; the code here only tests them for equality, so their numeric
    /// order carries no ranking.
    /// </summary>
    public const uint DEVICE_UNKNOWN = 0;
    public const uint DEVICE_WEB = 1;
    public const uint DEVICE_IPAD1 = 2;
    public const uint DEVICE_IPAD2 = 3;
    public const uint DEVICE_IPAD_MINI = 4;
    public const uint DEVICE_IPAD_MINI2 = 5;
    public const uint DEVICE_IPAD3 = 6;
    public const uint DEVICE_IPAD4 = 7;
    public const uint DEVICE_IPAD_AIR = 8;
    public const uint DEVICE_IPHONE3 = 9;
    public const uint DEVICE_IPHONE4 = 10;
    public const uint DEVICE_IPHONE4S = 11;
    public const uint DEVICE_IPHONE5 = 12;
    public const uint DEVICE_IPHONE5S = 13;
    public const uint DEVICE_IOS_UNKNOWN = 14;
    public const uint DEVICE_ANDROID = 15;
    public const uint DEVICE_DESKTOP = 16;
    public const uint DEVICE_IPAD_AIR2 = 17;

    public const uint DEVICE_IPAD_PRO = 18;
    public const uint DEVICE_IPHONE6 = 19;
    public const uint DEVICE_IPHONE6S = 20;

    public const uint DEVICE_IPAD_MINI3 = 21;
    public const uint DEVICE_IPAD_MINI4 = 22;
    public const uint DEVICE_AMAZON = 23;

    /// <summary>
    /// Values returned by ScreenOrientation; a square screen counts as portrait.
    /// </summary>
    public const uint ORIENTATION_LANDSCAPE = 0;
    public const uint ORIENTATION_PORTRAIT = 1;

    /// <summary>
    /// Quality tiers in rising order from LOW = 0 to BEST = 3, chosen per device for on-stage and
    /// off-stage rendering.
    /// </summary>
    public enum StageQuality
    {
        LOW = 0,
        MEDIUM = 1,
        HIGH = 2,
        BEST = 3
    };

    /// <summary>
    /// One of the ON_ codes; stays at its default 0 (ON_UNKNOWN_UNAUTHORIZED) when no branch of the
    /// constructor's detection assigns it.
    /// </summary>
    private uint _clientLocation;
    private string _platform = UNKNOWN;
    private StageQuality _renderQualityStage = StageQuality.HIGH;
    private StageQuality _renderQualityOffstage = StageQuality.HIGH;
    /// <summary>
    /// Actual pixel size of the screen or window, set in the constructor and replaced by Resize.
    /// </summary>
    private int _width;
    private int _height;
    /// <summary>
    /// Logical size passed to Make; it stays fixed for the life of the instance, and every internal
    /// size is derived from its height.
    /// </summary>
    private int _defaultInternalWidth;
    private int _defaultInternalHeight;
    /// <summary>
    /// Current logical size: the height always equals the default internal height and the width
    /// follows the screen's aspect ratio, as set by UpdateInternalSizeMaintainHeight.
    /// </summary>
    private int _internalWidth;
    private int _internalHeight;
    /// <summary>
    /// Either 1 or 2; raised to 2 on higher-resolution devices so that larger image assets are
    /// used, which ContentScaleFactorAsString reports as "2x".
    /// </summary>
    private int _contentScaleFactor = 1;
    /// <summary>
    /// Whole-number ratio of screen height to internal height, never below 1 once
    /// UpdateInternalSize has run.
    /// </summary>
    private float _scaleFactor = 1;
    private uint _device;
    /// <summary>
    /// Either BIG_SCREEN or SMALL_SCREEN; it is BIG unless a mobile branch below changes it.
    /// </summary>
    private string _screenSize;

    /// <summary>
    /// Width over height, first of the default internal size and then of the current screen.
    /// </summary>
    private float _defaultAspectRatio;
    private float _aspectRatio;

    /// <summary>
    /// Empty until some caller sets MACAddress; nothing in this class fills it.
    /// </summary>
    private string _macAddress = string.Empty;

    /// <summary>
    /// Classifies the client location first, then uses that single code to pick one branch that
    /// sets size, platform, device, quality and scale, and finally derives the aspect ratio and
    /// internal size. inDefaultInternalHeight must not be zero, because it divides the screen
    /// height in integer arithmetic below.
    /// </summary>
    private DeviceDetailsClass
    (
        int inDefaultInternalWidth,
        int inDefaultInternalHeight
    )
    {
        bool useDebugLocations = true; //if false sets Debug to show as iOS or Android rather than ON_LOCAL_DEBUG
        _defaultInternalWidth = inDefaultInternalWidth;
        _defaultInternalHeight = inDefaultInternalHeight;
        _internalWidth = inDefaultInternalWidth;
        _internalHeight = inDefaultInternalHeight;
        // The float casts avoid integer division; for 1364 x 768 the ratio is about 1.776.
        _defaultAspectRatio = (float) _defaultInternalWidth / (float) _defaultInternalHeight;

        bool runningInTheEditor = Application.isEditor;
        bool runningInTheUnityPlayer = Application.isEditor;
        bool isMobile = Application.isMobilePlatform;
        bool makeFalseSoItAlwaysCompiles = false;
        // Operating-system description that the mobile branch searches for iOS and Android tokens.
        string path = SystemInfo.operatingSystem;

        // Branch order decides the result: the editor test comes before the mobile test, so with
        // useDebugLocations true any run in the editor becomes ON_LOCAL_DEBUG, whatever platform
        // is targeted.
        if (makeFalseSoItAlwaysCompiles)
        {
            _clientLocation = ON_FACEBOOK;
        }
        else if (runningInTheUnityPlayer && useDebugLocations)
        {
            _clientLocation = ON_LOCAL_DEBUG;
        }
        else if (isMobile)
        {
            // On a mobile device build the OS string picks iOS or Android; a mobile OS that
            // matches neither leaves _clientLocation at its default ON_UNKNOWN_UNAUTHORIZED.
            if (path.Contains("iPhone") || path.Contains("iPad") || path.Contains("iPod") || path.StartsWith(IOS))
            {
                if (!runningInTheEditor)
                {
                    _clientLocation = ON_IOS_RELEASE;
                }
                else if (useDebugLocations)
                {
                    _clientLocation = ON_IOS_REMOTE_DEBUG;
                }
                else
                {
                    _clientLocation = ON_UNKNOWN_UNAUTHORIZED;
                }
            }
            else if (path.Contains(ANDROID))
            {
                if (!runningInTheEditor)
                {
                    _clientLocation = ON_ANDROID_RELEASE;
                }
                else if (useDebugLocations)
                {
                    _clientLocation = ON_ANDROID_REMOTE_DEBUG;
                }
                else
                {
                    _clientLocation = ON_UNKNOWN_UNAUTHORIZED;
                }
            }
        }
        else
        {
            // Desktop and other non-mobile player builds outside the editor land here.
            _clientLocation = ON_UNKNOWN_UNAUTHORIZED;
        }

        // Default class; only the mobile branches below can change it to SMALL.
        _screenSize = DeviceDetailsClass.BIG_SCREEN;
        if (_clientLocation == ON_FACEBOOK)
        {
            // Fixed settings: the size equals the default internal size, and quality is BEST both
            // on and off stage.
            _width = _defaultInternalWidth;
            _height = _defaultInternalHeight;
            _platform = FACEBOOK;
            _renderQualityStage = StageQuality.BEST;
            _renderQualityOffstage = StageQuality.BEST;
            _scaleFactor = 1;
            _screenSize = DeviceDetailsClass.BIG_SCREEN;
            _device = DEVICE_WEB;
        }
        else if (_clientLocation == ON_LOCAL_DEBUG || _clientLocation == ON_REMOTE_DEBUG)
        {
            // Editor path: takes the current window size and reports the Facebook platform with
            // the web device code, so IsTouch returns false in the editor.
            _width = Screen.width;
            _height = Screen.height;
            _platform = FACEBOOK;
            _renderQualityStage = StageQuality.HIGH;
            // Integer division truncates. With 768 internal, a 1536-pixel-high window gives 2, a
            // 1000-pixel one gives 1, and a 700-pixel one gives 0, which the clamp after this
            // chain raises to 1.
            _scaleFactor = _height/_internalHeight;
            _screenSize = DeviceDetailsClass.BIG_SCREEN;
            _device = DEVICE_WEB;
        }
        else if (_clientLocation == ON_IOS_SIMULATOR_DEBUG)
        {
            _width = Screen.width;
            _height = Screen.height;
            _platform = IOS;
            _renderQualityStage = StageQuality.HIGH;
            _scaleFactor = 1;
            _device = DEVICE_DESKTOP;
        }
        else if (_clientLocation == ON_ANDROID_SIMULATOR_DEBUG)
        {
            _width = Screen.width;
            _height = Screen.height;
            _platform = ANDROID;
            _renderQualityStage = StageQuality.HIGH;
            _scaleFactor = 1;
            _device = DEVICE_DESKTOP;
        }
        else if (_clientLocation == ON_IOS_RELEASE || _clientLocation == ON_IOS_REMOTE_DEBUG)
        {
            //Note: Screen.height is wrong despite what Unity Documentation says - use Screen.currentResolution.height
            _width = Screen.currentResolution.width;
            // iOS path: reads the hardware resolution, maps the model identifier to a DEVICE_
            // code, then picks quality, content scale and screen-size class per device group.
            _height = Screen.currentResolution.height;
            _platform = IOS;
            _scaleFactor = _height/_internalHeight;
            // Must run before the group checks below, which test only _device.
            _device = DeviceStringToIOSDevice();
            // The oldest iPhones drop to LOW on stage and MEDIUM off stage and count as small
            // screens, keeping content scale 1.
            if (_device == DEVICE_IPHONE3 || _device == DEVICE_IPHONE4 || _device == DEVICE_IPHONE4S)
            {
                _renderQualityStage = StageQuality.LOW;
                _renderQualityOffstage = StageQuality.MEDIUM;
                _screenSize = DeviceDetailsClass.SMALL_SCREEN;
            }
            else if (_device == DEVICE_IPHONE5 || _device == DEVICE_IPHONE5S)
            {
                _renderQualityStage = StageQuality.HIGH;
                _contentScaleFactor = 2;
                _screenSize = DeviceDetailsClass.SMALL_SCREEN;
            }
            else if (_device == DEVICE_IPAD1)
            {
                _renderQualityStage = StageQuality.LOW;
                _renderQualityOffstage = StageQuality.MEDIUM;
                _screenSize = DeviceDetailsClass.BIG_SCREEN;
            }
            else if (_device == DEVICE_IPAD2 || _device == DEVICE_IPAD_MINI)
            {
                _renderQualityStage = StageQuality.HIGH;
                _screenSize = DeviceDetailsClass.BIG_SCREEN;
            }
            else if (_device == DEVICE_IPAD3 || _device == DEVICE_IPAD4 || _device == DEVICE_IPAD_AIR || _device == DEVICE_IPAD_MINI2)
            {
                _renderQualityStage = StageQuality.HIGH;
                _contentScaleFactor = 2;
                _screenSize = DeviceDetailsClass.BIG_SCREEN;
            }
            else
            {
                // DEVICE_IOS_UNKNOWN and every later code (iPad Air 2, mini 3 and 4, Pro, iPhone 6
                // and 6S) fall here and get the high-resolution settings, including BIG_SCREEN for
                // the iPhone codes.
                _renderQualityStage = StageQuality.HIGH;
                _contentScaleFactor = 2;
                _screenSize = DeviceDetailsClass.BIG_SCREEN;
            }
        }
        else if (_clientLocation == ON_ANDROID_RELEASE || _clientLocation == ON_ANDROID_REMOTE_DEBUG)
        {
            //Note: Screen.height is wrong despite what Unity Documentation says - use Screen.currentResolution.height
            _width = Screen.currentResolution.width;
            // Android path: every Android device gets DEVICE_ANDROID, and the screen height
            // decides the quality tier.
            _height = Screen.currentResolution.height;
            _scaleFactor = _height / _internalHeight;
            _platform = ANDROID;
            _device = DEVICE_ANDROID;

            // A device counts as big only when its height exceeds twice the default internal
            // height, or when the model string equals this one exact value. With a 768 default
            // internal height, 1600 pixels qualifies and 1080 does not.
            if (_height > _defaultInternalHeight * 2 || DeviceString == "samsung SM-T585")
            {
                _renderQualityStage = StageQuality.HIGH;
                _contentScaleFactor = 2; //for retina images
                _screenSize = DeviceDetailsClass.BIG_SCREEN;
            }
            else
            {
                _renderQualityStage = StageQuality.LOW;
                _screenSize = DeviceDetailsClass.SMALL_SCREEN;
            }
        }
        else if (_clientLocation == ON_AMAZON_RELEASE || _clientLocation == ON_AMAZON_REMOTE_DEBUG)
        {
            //Note: Screen.height is wrong despite what Unity Documentation says - use Screen.currentResolution.height
            _width = Screen.currentResolution.width;
            // Uses the same height rule as Android, without the model exception, and reports the
            // device as Amazon.
            _height = Screen.currentResolution.height;
            _scaleFactor = _height / _internalHeight;
            _platform = AMAZON;
            _device = DEVICE_AMAZON;

            if (_height > _defaultInternalHeight * 2)
            {
                _renderQualityStage = StageQuality.HIGH;
                _contentScaleFactor = 2; //for retina images
                _screenSize = DeviceDetailsClass.BIG_SCREEN;
            }
            else
            {
                _renderQualityStage = StageQuality.LOW;
                _screenSize = DeviceDetailsClass.SMALL_SCREEN;
            }
        }
        else
        {
            // Unclassified locations keep width and height at 0, along with the unknown platform
            // and device.
            _platform = UNKNOWN;
            _device = DEVICE_UNKNOWN;
        }

        // Guards against the truncated integer ratio being 0 when the screen is shorter than the
        // internal height.
        if (_scaleFactor < 1)
        {
            _scaleFactor = 1;
        }

        // Must follow the branch chain, since it reads the final _width and _height.
        _aspectRatio = (float) _width / (float) _height;

        // Recomputes the internal size from the aspect ratio just set and rewrites _scaleFactor by
        // the same integer rule.
        UpdateInternalSize();
    }

    /// <summary>
    /// Creates the shared instance on the first call only; later calls return at once and ignore
    /// their arguments, so the first sizes passed stay in force.
    /// </summary>
    static public void Make
    (
        int inDefaultInternalWidth,
        int inDefaultInternalHeight
    )
    {
        if (Obj != null)
        {
            return;
        }
        else
        {
            Obj = new DeviceDetailsClass(inDefaultInternalWidth, inDefaultInternalHeight);
        }
    }

    /// <summary>
    /// Replaces the detected screen size, for example after a window change, and refreshes the
    /// aspect ratio, internal size and scale factor; the screen-size class, quality and device keep
    /// their detected values.
    /// </summary>
    public void Resize
    (
        int inWidth,
        int inHeight
    )
    {
        _width = inWidth;
        _height = inHeight;
        _aspectRatio = (float) _width / (float) _height;

        UpdateInternalSize();
    }

    private void UpdateInternalSize()
    {
        UpdateInternalSizeMaintainHeight();
    }

    /// <summary>
    /// Keeps the logical height fixed and widens or narrows the logical width to the screen's
    /// shape. For example, a 2436 x 1125 screen with a 768 default height gives an aspect of about
    /// 2.165, an internal width of (int)(768 x 2.165) = 1662, and a scale factor of 1125 / 768 = 1.
    /// </summary>
    private void UpdateInternalSizeMaintainHeight()
    {
        float height = DefaultInternalHeight;

        // The cast truncates toward zero, so the width is rounded down.
        _internalWidth = (int)(height * AspectRatio);
        _internalHeight = (int)height;

        // Both operands are int, so the ratio is a whole number before Max applies the floor of 1.
        _scaleFactor = Mathf.Max(1, _height/_internalHeight); //Can call Resize() and tweak width to maintain _scaleFactor at whole numbers
    }

    /// <summary>
    /// Decided by the platform string alone, so only iOS and Android count; Amazon, Facebook and
    /// unknown return false.
    /// </summary>
    public bool IsTouch
    (

    )
    {
        return ((Platform == IOS) || (Platform == ANDROID));
    }

    public bool HasPixelOffsetProblem
    {
        // True only for the oldest iPhone code, which only the iOS branch can assign.
        get { return (_device == DEVICE_IPHONE3); }
    }

    public bool NeedPerformanceBoost
    {
        // Covers three of the oldest device codes, all of which the iOS branch gives LOW stage
        // quality.
        get { return (_device == DEVICE_IPHONE3 || _device == DEVICE_IPHONE4 || _device == DEVICE_IPAD1); }
    }

    public int DefaultInternalWidth
    {
        get { return _defaultInternalWidth; }
    }

    public int DefaultInternalHeight
    {
        get { return _defaultInternalHeight; }
    }

    public int DefaultInternalWidthOrientated
    {
        // Width and height are swapped when the current screen is portrait, so the longer default
        // side follows the longer screen side.
        get { return (ScreenOrientation == ORIENTATION_LANDSCAPE) ? DefaultInternalWidth : DefaultInternalHeight; }
    }

    public int DefaultInternalHeightOrientated
    {
        get { return (ScreenOrientation == ORIENTATION_LANDSCAPE) ? DefaultInternalHeight : DefaultInternalWidth; }
    }

    public int InternalWidth
    {
        get { return _internalWidth; }
    }

    public int InternalHeight
    {
        get { return _internalHeight; }
    }

    public int Width
    {
        get { return _width; }
    }

    public int Height
    {
        get { return _height; }
    }

    public string Platform
    {
        get { return _platform; }
    }

    public StageQuality RenderQualityStage
    {
        get { return _renderQualityStage; }
    }

    public StageQuality RenderQualityOffstage
    {
        get { return _renderQualityOffstage; }
    }

    public int ContentScaleFactor
    {
        get { return _contentScaleFactor; }
    }

    public string ContentScaleFactorAsString
    {
        // The content scale with an "x" suffix; for example, 2 becomes "2x".
        get { return ContentScaleFactor + "x"; }
    }

    public float ScaleFactor
    {
        get { return _scaleFactor; }
    }

    public string ScreenSize
    {
        get { return _screenSize; }
    }

    public uint ScreenOrientation
    {
        // Computed on each read from the current Width and Height, so it follows Resize.
        get { return (Width > Height) ? ORIENTATION_LANDSCAPE : ORIENTATION_PORTRAIT; }
    }

    public float DefaultAspectRatio
    {
        get { return _defaultAspectRatio; }
    }

    public float AspectRatio
    {
        get { return _aspectRatio; }
    }

    public uint ClientLocation
    {
        get { return _clientLocation; }
    }

    public bool ClientLocationOnFacebook
    {
        get { return (_clientLocation == ON_FACEBOOK); }
    }

    public bool ClientLocationOnIOS
    {
        get
        {
            // Counts only the release and remote-debug codes; ON_IOS_SIMULATOR_DEBUG is not
            // included.
            return ((_clientLocation == ON_IOS_RELEASE) ||
                (_clientLocation == ON_IOS_REMOTE_DEBUG));
        }
    }

    public bool ClientLocationOnAndroid
    {
        get
        {
            return ((_clientLocation == ON_ANDROID_RELEASE) ||
                (_clientLocation == ON_ANDROID_REMOTE_DEBUG));
        }
    }

    public bool ClientLocationOnMobile
    {
        // Amazon and the simulator codes are not counted as mobile here.
        get { return (ClientLocationOnIOS || ClientLocationOnAndroid); }
    }

    public bool InReleaseMode
    {
        get
        {
            // Only Facebook, iOS release and Android release count; Amazon release and every debug
            // code return false.
            return ((_clientLocation == ON_FACEBOOK) ||
                (_clientLocation == ON_IOS_RELEASE) ||
                (_clientLocation == ON_ANDROID_RELEASE));
        }
    }

    public string MACAddress
    {
        get { return _macAddress; }
        set { _macAddress = value; }
    }

    public uint Device
    {
        get { return _device; }
    }

    public string DeviceString
    {
        // Reads SystemInfo.deviceModel afresh on each access; the Android branch of the
        // constructor compares it with one exact string.
        get { return SystemInfo.deviceModel; }
    }

    public static bool IsDebug()
    {
        // Static and independent of Obj, so it works before Make; true only inside the Unity
        // editor.
        return Application.isEditor;
    }

    private uint DeviceStringToIOSDevice()
    {
        // Maps the iOS model identifier to a DEVICE_ code by substring tests taken in order,
        // returning the first match; an identifier that matches none of the substrings yields
        // DEVICE_IOS_UNKNOWN.
        string deviceString = SystemInfo.deviceModel;

        // The trailing commas on "iPhone1," and "iPhone2," stop these tests from matching longer
        // identifiers that only begin with the same digit.
        if (deviceString.Contains("iPhone1,") || deviceString.Contains("iPhone2,") || deviceString.Contains("iPod1") || deviceString.Contains("iPod2") || deviceString.Contains("iPod2"))
        {
            return DEVICE_IPHONE3;
        }
        if (deviceString.Contains("iPhone3") || deviceString.Contains("iPod4"))
        {
            return DEVICE_IPHONE4;
        }
        if (deviceString.Contains("iPhone4") || deviceString.Contains("iPod5"))
        {
            return DEVICE_IPHONE4S;
        }
        if (deviceString.Contains("iPhone5") || deviceString.Contains("iPod6"))
        {
            return DEVICE_IPHONE5;
        }
        if (deviceString.Contains("iPhone6"))
        {
            return DEVICE_IPHONE5S;
        }
        if (deviceString.Contains("iPhone7"))
        {
            return DEVICE_IPHONE6;
        }
        if (deviceString.Contains("iPhone8"))
        {
            return DEVICE_IPHONE6S;
        }
        if (deviceString.Contains("iPad1,"))
        {
            return DEVICE_IPAD1;
        }
        else if (deviceString.Contains("iPad2,5") || deviceString.Contains("iPad2,6") || deviceString.Contains("iPad2,7"))
        {
            return DEVICE_IPAD_MINI;
        }
        else if (deviceString.Contains("iPad2"))
        {
            return DEVICE_IPAD2;
        }
        // Only these exact suffixes match; other iPad3 identifiers continue down the list.
        if (deviceString.Contains("iPad3,3"))
        {
            return DEVICE_IPAD3;
        }
        if (deviceString.Contains("iPad3,4"))
        {
            return DEVICE_IPAD4;
        }
        if (deviceString.Contains("iPad4,1") || deviceString.Contains("iPad4,2") || deviceString.Contains("iPad4,3"))
        {
            return DEVICE_IPAD_AIR;
        }
        if (deviceString.Contains("iPad4,4") || deviceString.Contains("iPad4,5") || deviceString.Contains("iPad4,6"))
        {
            return DEVICE_IPAD_MINI2;
        }
        //"iPad4,4" Wi-Fi
        //"iPad4,5" Wi-Fi (cellular)
        //"iPad4,6" Wi-Fi (model A1550)

        // For iPad Mini 3:
        //// Wi-Fi (model A1599):     iPad4,7
        //// Wi-Fi + Cellular (model A1600): iPad4,8
        //// Wi-Fi + Cellular (China - model A1601): iPad4,9
        if (deviceString.Contains("iPad4,7") || deviceString.Contains("iPad4,8") ||  deviceString.Contains("iPad4,9"))
        {
            return DEVICE_IPAD_MINI3;
        }
        // For iPad Mini 4:
        //// Wi-Fi (model A1538): iPad5,1
        //// Wi-Fi + LTE (model A1550): iPad5,2
        if (deviceString.Contains("iPad5,1") || deviceString.Contains("iPad5,2"))
        {
            return DEVICE_IPAD_MINI4;
        }
        //// For iPad Air 2:
        //// Wi-Fi (model A1566): iPad5,3
        //// Wi-Fi + LTE (model A1567): iPad5,4
        if (deviceString.Contains("iPad5,3") || deviceString.Contains("iPad5,4"))
        {
            return DEVICE_IPAD_AIR2;
        }
        //  For iPad Pro:
        //  Wi-Fi (model A1584): iPad6,3
        //  Wi-Fi + Cellular (model A1652): iPad6,4
        //  Wi-Fi (model A1673): iPad6,7
        //  Wi-Fi + Cellular (model A1674): iPad6,8
        if (deviceString.Contains("iPad6,3") || deviceString.Contains("iPad6,4") || deviceString.Contains("iPad6,7") || deviceString.Contains("iPad6,8"))
        {
            return DEVICE_IPAD_PRO;
        }

        return DEVICE_IOS_UNKNOWN;
    }

    /// <summary>
    /// Logs a snapshot of hardware, graphics and screen capabilities as three separate Debug.Log
    /// entries; it is static, so it needs no instance.
    /// </summary>
    public static void OutputDeviceInfo()
    {
        string infoA = "deviceModel:                    " + SystemInfo.deviceModel + ", \n" +
            "deviceName:                     " + SystemInfo.deviceName + ", \n" +
            "deviceType:                     " + SystemInfo.deviceType + ", \n" +

            "graphicsDeviceID:               " + SystemInfo.graphicsDeviceID + ", \n" +
            "graphicsDeviceName:             " + SystemInfo.graphicsDeviceName + ", \n" +
            "graphicsDeviceType:             " + SystemInfo.graphicsDeviceType + ", \n" +
            "graphicsDeviceVendor:           " + SystemInfo.graphicsDeviceVendor + ", \n" +
            "graphicsDeviceVendorID:         " + SystemInfo.graphicsDeviceVendorID + ", \n" +
            "graphicsDeviceVersion:          " + SystemInfo.graphicsDeviceVersion + ", \n" +
            "graphicsMemorySize:             " + SystemInfo.graphicsMemorySize + ", \n" +
            "graphicsMultiThreaded:          " + SystemInfo.graphicsMultiThreaded + ", \n" +
            "graphicsShaderLevel:            " + SystemInfo.graphicsShaderLevel + ", \n" +
            "maxTextureSize:                 " + SystemInfo.maxTextureSize + ", \n" +
            "npotSupport:                    " + SystemInfo.npotSupport + ", \n" +

            "operatingSystem:                " + SystemInfo.operatingSystem + ", \n" +

            "processorCount:                 " + SystemInfo.processorCount + ", \n" +
            "processorFrequency:             " + SystemInfo.processorFrequency + ", \n" +
            "processorType:                  " + SystemInfo.processorType + ", \n" +
            "";
        string infoB = "supportedRenderTargetCount:     " + SystemInfo.supportedRenderTargetCount + ", \n" +
            "supports3DTextures:             " + SystemInfo.supports3DTextures + ", \n" +
            "supportsAccelerometer:          " + SystemInfo.supportsAccelerometer + ", \n" +
            "supportsAudio:                  " + SystemInfo.supportsAudio + ", \n" +
            "supportsComputeShaders:         " + SystemInfo.supportsComputeShaders + ", \n" +
            "supportsGyroscope:              " + SystemInfo.supportsGyroscope + ", \n" +
            "supportsImageEffects:           " + SystemInfo.supportsImageEffects + ", \n" +
            "supportsInstancing:             " + SystemInfo.supportsInstancing + ", \n" +
            "supportsLocationService:        " + SystemInfo.supportsLocationService + ", \n" +
            "supportsRawShadowDepthSampling: " + SystemInfo.supportsRawShadowDepthSampling + ", \n" +
            "supportsRenderToCubemap:        " + SystemInfo.supportsRenderToCubemap + ", \n" +
            "supportsShadows:                " + SystemInfo.supportsShadows + ", \n" +
            "supportsSparseTextures:         " + SystemInfo.supportsSparseTextures + ", \n" +
            "supportsVibration:              " + SystemInfo.supportsVibration + ", \n" +
            "systemMemorySize:               " + SystemInfo.systemMemorySize + ", \n" +
            "";
        // Candidate formats probed one by one; only those the running device reports as supported
        // are listed.
        TextureFormat[] tfs = { TextureFormat.Alpha8, TextureFormat.ARGB32, TextureFormat.ARGB4444, TextureFormat.ASTC_RGBA_10x10,
            TextureFormat.ASTC_RGBA_12x12, TextureFormat.ASTC_RGBA_4x4, TextureFormat.ASTC_RGBA_5x5, TextureFormat.ASTC_RGBA_6x6,
            TextureFormat.ASTC_RGBA_8x8, TextureFormat.ASTC_RGB_10x10, TextureFormat.ASTC_RGB_12x12, TextureFormat.ASTC_RGB_4x4,
            TextureFormat.ASTC_RGB_5x5, TextureFormat.ASTC_RGB_6x6, TextureFormat.ASTC_RGB_8x8, TextureFormat.ATC_RGB4, TextureFormat.ATC_RGBA8,
            TextureFormat.BGRA32, TextureFormat.DXT1, TextureFormat.DXT1Crunched, TextureFormat.DXT5,
            TextureFormat.DXT5Crunched, TextureFormat.EAC_R, TextureFormat.EAC_RG, TextureFormat.EAC_RG_SIGNED, TextureFormat.EAC_R_SIGNED,
            TextureFormat.ETC2_RGB, TextureFormat.ETC2_RGBA1, TextureFormat.ETC2_RGBA8,
            TextureFormat.ETC_RGB4, TextureFormat.ETC_RGB4_3DS, TextureFormat.ETC_RGBA8_3DS, TextureFormat.PVRTC_RGB2, TextureFormat.PVRTC_RGB4,
            TextureFormat.PVRTC_RGBA2, TextureFormat.PVRTC_RGBA4, TextureFormat.R16, TextureFormat.RFloat,
            TextureFormat.RGB24, TextureFormat.RGB565, TextureFormat.RGBA32, TextureFormat.RGBA4444,
            TextureFormat.RGBAFloat, TextureFormat.RGBAHalf, TextureFormat.RGFloat, TextureFormat.RGHalf, TextureFormat.RHalf,
            TextureFormat.YUY2
        };

        string infoC = "supportedTextureFormats:        ";
        foreach (TextureFormat tf in tfs)
        {
            if (SystemInfo.SupportsTextureFormat(tf))
            {
                // Each supported format is appended followed by ", ", so the list ends with a
                // trailing separator before the newline.
                infoC = infoC + tf + ", ";
            }
        }
        infoC = infoC + "\n";
        infoC = infoC +
            "dpi:                            " + Screen.dpi + ", \n" +
            "Screen width x height:          " + Screen.width + "x" + Screen.height + ", \n" +
            "";

        // The three entries are logged in the order infoA, infoB, infoC.
        Debug.Log(infoA);
        Debug.Log(infoB);
        Debug.Log(infoC);
    }
}
