using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

// Does Unity's part: registers the scenes, loads the boot scene and runs the frames, for the given seconds or until the game quits.
public static class Program
{
	public static int Main(string[] inArgs)
	{
		float seconds = float.PositiveInfinity;
		if (inArgs.Length > 0 && !float.TryParse(inArgs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
		{
			Console.Error.WriteLine("usage: host [seconds to run]");
			return 2;
		}
		Console.WriteLine("host: starting Zen Koi from the scene loadingScreen" + (float.IsPositiveInfinity(seconds) ? ", until the game quits" : ", for " + seconds + " s"));

		ZenKoiScenes.Register();
		SceneManager.LoadScene("loadingScreen");
		EngineHost.RunFor(seconds);

		Console.WriteLine("host: stopping after " + Time.frameCount + " frames" + (EngineHost.QuitRequested ? ", the game quit" : ""));
		EngineHost.SendApplicationQuit();
		return 0;
	}
}
