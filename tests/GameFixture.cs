using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the host runs it: the server stand-in on a free loopback port, the boot scene loaded, frames run until the pond has started.
public sealed class GameFixture
{
	public static readonly GameServerStandIn Server;
	public static readonly int Port;
	static bool _started;

	static GameFixture()
	{
		Port = FreePort();
		Environment.SetEnvironmentVariable("ZENKOI_ROOT_URL", "http://127.0.0.1:" + Port + "/Carpe/");
		EngineHost.SetDataPath(Path.Combine(Path.GetTempPath(), "zenkoi-tests-" + Environment.ProcessId));
		EngineHost.EchoLog = false;
		Server = new GameServerStandIn();
		Server.Start(Port, Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "data"));
		ZenKoiScenes.Register();
	}

	public GameFixture()
	{
		if (_started) return;
		_started = true;
		SceneManager.LoadScene("loadingScreen");
		// A new player is told the game has in-app purchases; the game starts when they press OK.
		Assert.True(EngineHost.RunUntil(() => FindAlert("In-App Purchases") != null, 90), "no in-app purchase notice:\n" + string.Join("\n", System.Linq.Enumerable.TakeLast(EngineHost.LogLines, 300)));
		FindAlert("In-App Purchases").PressButton(0);
		Assert.True(EngineHost.RunUntil(() => GameStarted, 90), "the game did not reach the pond:\n" + string.Join("\n", System.Linq.Enumerable.TakeLast(EngineHost.LogLines, 300)));
		StartFid = PondClass.Obj.Fish.Genetics.Fid;
		StartScreen = GameController.Obj.screenNavigator.activeScreen;
	}

	// What the pond started with, before any test played.
	public static int StartFid;
	public static ScreenPanelBaseClass StartScreen;

	public static bool GameStarted
	{
		get { return GameClass.Obj != null && GameClass.Obj.IsPondCreated && PondClass.Obj != null && PondClass.Obj.Fish != null && SceneManager.GetSceneByName("loadingScreen").isLoaded == false; }
	}

	public static AlertClass FindAlert(string inTextPart)
	{
		foreach (AlertClass alert in AlertManager.CurrentAlerts)
		{
			if (alert != null && !alert.Closed && ((alert.Text ?? "").Contains(inTextPart) || (alert.Note ?? "").Contains(inTextPart))) return alert;
		}
		return null;
	}

	public static string DeviceId { get { return PlatformInterfaceClass.DeviceId; } }

	public static bool RunUntil(Func<bool> inCondition, float inSeconds = 20) { return EngineHost.RunUntil(inCondition, inSeconds); }

	static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string inPath = null) { return inPath; }

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
