using System;
using System.Collections;
using UnityEngine;

// runs coroutines for static code on a hidden object that survives scene loads
public static class CoroutineUtility
{
	private class CoroutineRunnerClass : MonoBehaviour
	{
	}

	private static CoroutineRunnerClass _runner;

	// starts a wait of inSeconds then calls inCallback; keep the result to stop it early
	public static IEnumerator DelayCall(float inSeconds, Action inCallback)
	{
		IEnumerator routine = DelayCall_internal(inSeconds, inCallback);
		StartCoroutineImmediate(routine);
		return routine;
	}

	public static void StartCoroutineImmediate(IEnumerator inRoutine)
	{
		Runner.StartCoroutine(inRoutine);
	}

	public static void StopPreviousCoroutine(IEnumerator inRoutine)
	{
		if (inRoutine != null && _runner != null)
		{
			_runner.StopCoroutine(inRoutine);
		}
	}

	private static CoroutineRunnerClass Runner
	{
		get
		{
			if (_runner == null)
			{
				GameObject runnerObject = new GameObject("CoroutineUtility");
				UnityEngine.Object.DontDestroyOnLoad(runnerObject);
				_runner = runnerObject.AddComponent<CoroutineRunnerClass>();
			}
			return _runner;
		}
	}

	private static IEnumerator DelayCall_internal(float inSeconds, Action inCallback)
	{
		yield return new WaitForSeconds(inSeconds);
		if (inCallback != null)
		{
			inCallback();
		}
	}
}
