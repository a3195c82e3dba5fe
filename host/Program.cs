using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// Does Unity's part: registers the scenes, loads the boot scene and runs the frames, for the given seconds or until the game quits.
// The console is the player's finger on alerts: a line typed on standard input presses the button of that label on the alert showing it.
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

		ConcurrentQueue<string> presses = new ConcurrentQueue<string>();
		Thread reader = new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) presses.Enqueue(line.Trim()); });
		reader.IsBackground = true;
		reader.Start();

		ZenKoiScenes.Register();
		SceneManager.LoadScene("loadingScreen");
		Stopwatch clock = Stopwatch.StartNew();
		while (!EngineHost.QuitRequested && clock.Elapsed.TotalSeconds < seconds)
		{
			EngineHost.RunFor(0.1f);
			string label;
			if (presses.TryPeek(out label) && (label.Length == 0 || PressAlertButton(label) || AnyAlertWithButtonsShowing()))
			{
				presses.TryDequeue(out label);
			}
		}

		Console.WriteLine("host: stopping after " + Time.frameCount + " frames" + (EngineHost.QuitRequested ? ", the game quit" : ""));
		EngineHost.SendApplicationQuit();
		return 0;
	}

	private static bool PressAlertButton(string inLabel)
	{
		for (int i = AlertManager.CurrentAlerts.Count - 1; i >= 0; i--)
		{
			AlertClass alert = AlertManager.CurrentAlerts[i];
			if (alert != null && !alert.Closed && alert.PressButton(inLabel))
			{
				Console.WriteLine("host: pressed " + inLabel);
				return true;
			}
		}
		return false;
	}

	// a waiting-for-server alert has no buttons: a line typed ahead waits through it for the alert it answers
	private static bool AnyAlertWithButtonsShowing()
	{
		for (int i = 0; i < AlertManager.CurrentAlerts.Count; i++)
		{
			AlertClass alert = AlertManager.CurrentAlerts[i];
			if (alert != null && !alert.Closed && alert.Buttons.Count > 0) return true;
		}
		return false;
	}
}
