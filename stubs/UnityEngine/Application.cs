// Stands in for Unity's UnityEngine.Application, Screen and SystemInfo: plain values of an Android phone; data folders live on this machine (EngineHost chooses where).
using System;
using System.IO;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}

	public enum NPOTSupport
	{
		None,
		Restricted,
		Full
	}

	public sealed class Application
	{
		internal static NetworkReachability _reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		private static int _targetFrameRate = -1;

		public static NetworkReachability internetReachability { get { return _reachability; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isPlaying { get { return true; } }
		public static string bundleIdentifier { get { return "com.zenkoi.standin"; } }
		public static int targetFrameRate { get { return _targetFrameRate; } set { _targetFrameRate = value; } }

		public static string persistentDataPath
		{
			get { return EnsureFolder(Path.Combine(EngineHost.DataPath, "persistent")); }
		}

		public static string temporaryCachePath
		{
			get { return EnsureFolder(Path.Combine(EngineHost.DataPath, "cache")); }
		}

		// The app's shipped StreamingAssets: every asset bundle the build ships is taken as present there (AssetBundle.LoadFromFile).
		public static string streamingAssetsPath
		{
			// Unlike Unity on Android, where this path is a jar: URL inside the APK, it is a plain
			// folder path here.
			get { return Path.Combine(EngineHost.DataPath, "StreamingAssets"); }
		}

		private static string EnsureFolder(string inPath)
		{
			Directory.CreateDirectory(inPath);
			return inPath;
		}

		/// <summary>
		/// Only sets EngineHost.QuitRequested, where Unity ends the application.
		/// </summary>
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}

		/// <summary>
		/// The URL is only recorded in EngineHost.LastOpenedURL, where Unity hands it to the system
		/// to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			EngineHost.LastOpenedURL = url;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class Screen
	{
		internal static int _width = 720;
		internal static int _height = 1280;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }
		public static float dpi { get { return 320f; } }
		/// <summary>
		/// The value is only kept; unlike Unity, setting it changes no device sleep behaviour.
		/// </summary>
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static Resolution currentResolution
		{
			get
			{
				Resolution r = new Resolution();
				r.width = _width;
				r.height = _height;
				r.refreshRate = 60;
				return r;
			}
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		R16 = 9,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		RHalf = 15,
		RGHalf = 16,
		RGBAHalf = 17,
		RFloat = 18,
		RGFloat = 19,
		RGBAFloat = 20,
		YUY2 = 21,
		DXT1Crunched = 28,
		DXT5Crunched = 29,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
		ATC_RGB4 = 35,
		ATC_RGBA8 = 36,
		EAC_R = 41,
		EAC_R_SIGNED = 42,
		EAC_RG = 43,
		EAC_RG_SIGNED = 44,
		ETC2_RGB = 45,
		ETC2_RGBA1 = 46,
		ETC2_RGBA8 = 47,
		ASTC_RGB_4x4 = 48,
		ASTC_RGB_5x5 = 49,
		ASTC_RGB_6x6 = 50,
		ASTC_RGB_8x8 = 51,
		ASTC_RGB_10x10 = 52,
		ASTC_RGB_12x12 = 53,
		ASTC_RGBA_4x4 = 54,
		ASTC_RGBA_5x5 = 55,
		ASTC_RGBA_6x6 = 56,
		ASTC_RGBA_8x8 = 57,
		ASTC_RGBA_10x10 = 58,
		ASTC_RGBA_12x12 = 59,
		ETC_RGB4_3DS = 60,
		ETC_RGBA8_3DS = 61
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "StandIn"; } }
		public static string deviceName { get { return "StandIn"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return "Android OS 7.0 (stand-in)"; } }
		/// <summary>
		/// Unlike the fixed values around it, this reports the processor count of the machine
		/// running the code.
		/// </summary>
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int processorFrequency { get { return 2000; } }
		public static string processorType { get { return "ARMv7 VFPv3 NEON"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceName { get { return "StandIn GPU"; } }
		public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.OpenGLES2; } }
		public static string graphicsDeviceVendor { get { return "StandIn"; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0 (stand-in)"; } }
		public static int graphicsMemorySize { get { return 256; } }
		public static bool graphicsMultiThreaded { get { return false; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int maxTextureSize { get { return 4096; } }
		public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
		public static int supportedRenderTargetCount { get { return 1; } }
		public static bool supports3DTextures { get { return false; } }
		public static bool supportsAccelerometer { get { return true; } }
		public static bool supportsAudio { get { return true; } }
		public static bool supportsComputeShaders { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsInstancing { get { return false; } }
		public static bool supportsLocationService { get { return false; } }
		public static bool supportsRawShadowDepthSampling { get { return false; } }
		public static bool supportsRenderToCubemap { get { return true; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsSparseTextures { get { return false; } }
		public static bool supportsVibration { get { return true; } }

		public static bool SupportsTextureFormat(TextureFormat format)
		{
			switch (format)
			{
				case TextureFormat.Alpha8:
				case TextureFormat.ARGB4444:
				case TextureFormat.RGB24:
				case TextureFormat.RGBA32:
				case TextureFormat.ARGB32:
				case TextureFormat.RGB565:
				case TextureFormat.RGBA4444:
				case TextureFormat.BGRA32:
				case TextureFormat.ETC_RGB4:
					return true;
				default:
					return false;
			}
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		OpenGL2 = 0,
		Direct3D9 = 1,
		Direct3D11 = 2,
		Null = 4,
		OpenGLES2 = 8,
		OpenGLES3 = 11,
		Metal = 16,
		OpenGLCore = 17,
		Vulkan = 21
	}
}
