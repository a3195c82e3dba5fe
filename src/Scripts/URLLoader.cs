using System;
using System.Collections;
using lib.utils;
using UnityEngine;

// inherit from MonoBehaviour so that we can use the co-routine co method here.

public class URLLoader : MonoBehaviour
{
	public delegate void CallbackDelegate(URLLoader loader);
	public enum PostVarType { FormString }

    public event EventHandler OpenEvent;
    public event EventHandler LoadFailedEvent;
    public event EventHandler LoadSucceededEvent;


    private static GameObject _objForGetterOnly = null;
	private static GameObject Obj
	{
		get {
			if (_objForGetterOnly == null)
			{
				_objForGetterOnly = new GameObject("URLLoaders");
				DontDestroyOnLoad(_objForGetterOnly);
			}

			return _objForGetterOnly;
		}
	}

	public static URLLoader Make()
	{
		return Obj.AddComponent<URLLoader>();
	}

	public static URLLoader Make(string inURL, int inMaxFailedAttempts = 3)
	{
		return Make (inURL, inMaxFailedAttempts, 0f, (inMaxFailedAttempts < 0) ? -1 : 15 , null, false);
	}

	public static URLLoader Make(string inURL, 
		int inMaxFailedAttempts, 
		float inRetryInterval, 
		float inSecondsTimeout, 
		WWWForm inForm, 
		bool inMakeUrlUnique)
	{
		URLLoader loader = Make ();
		loader.Initialise (inURL, inMaxFailedAttempts, inRetryInterval, inSecondsTimeout, inForm, inMakeUrlUnique);
		return loader;
	}

	public void Load(string inURL, 
		int inMaxFailedAttempts = 3,
		float inRetryInterval = 0f, 
		float inSecondsTimeout = 15f, 
		WWWForm inForm = null,
		bool inMakeUrlUnique = false)

	{
		Initialise (inURL, inMaxFailedAttempts, inRetryInterval, inSecondsTimeout, inForm, inMakeUrlUnique);
		StartCoroutine(WaitForRequest());
	}
	
	public void Load(string inURL, PostVarType inPostVarType, float inRetryInterval, float inSecondsTimeout, WWWForm inForm, bool inMakeUrlUnique)
	{
		Load(inURL, 3, inRetryInterval, inSecondsTimeout, inForm, inMakeUrlUnique);
	}

	private void Initialise(
		string inURL, 
		int inMaxFailedAttempts, 
		float inRetryInterval, 
		float inSecondsTimeout, 
		WWWForm inForm, 
		bool inMakeUrlUnique)
	{
		_baseUrl = inURL;
		_maxFailedAttempts = inMaxFailedAttempts;
		_retryInterval = inRetryInterval;
		_secondsTimeout = inSecondsTimeout;
		_form = inForm;
		_makeUrlUnique = inMakeUrlUnique;
	}

	// we wait in a co-routine to avoid blocking the main thread.
	public IEnumerator WaitForRequest()
	{
		if(OpenEvent != null)
			OpenEvent(this, EventArgs.Empty);

		// we try multiple times on failure 
		bool success = false;
		bool timedOut = false;
		int failedAttempts = 0;
		float stopTime = Time.time + _secondsTimeout;
		while (!success)
		{
			string finalUrl = _baseUrl;
			if (_makeUrlUnique)
			{
				// add timestamp to end of request
				if (finalUrl.Contains("?")) // checking added in case there are already variables on the URL
					finalUrl += "&";
				else
					finalUrl += "?";

				string timeAndRandom = ((int)Common.ConvertToUnixTimestampDouble(DateTime.UtcNow)).ToString() + UnityEngine.Random.Range(0, 100000);
				finalUrl += timeAndRandom;
			}

			// Create a new WWW object on each request because if you use the same object over and over it gets stuck in a bad state.
			if (_form == null || _form.data == null || _form.data.Length == 0) // can pass an empty form
			{
				_www = new WWW(finalUrl);
			}
			else
				_www = new WWW(finalUrl, _form);

			while (!_www.isDone)
			{
				// Check to see if we timed out, break out of request if we did.
				// Could also build our own timer system here.

				if (_secondsTimeout < 0 || _maxFailedAttempts < 0 || Time.time <= stopTime)
					yield return null;
				else
				{
					timedOut = true;
					break;
				}
			}

			if (String.IsNullOrEmpty(_www.error))
			{
				// no error, so stop looping and return content
				if (!timedOut)
					success = true;
				break;
			}
			else
			{
				// We have an error, lets check to see if we have exceeded our maximum attempts.
				failedAttempts++;
				if (_maxFailedAttempts >= 0 && (failedAttempts >= _maxFailedAttempts || Time.time + _retryInterval > stopTime))
				{
					// stop looping if we went over our max allowed attempts
					break;
				}
				//else we keep re-trying
				yield return new WaitForSeconds(_retryInterval);  // just an option to not have to lock up 100% of the CPU with busy loop if needed.

			}
		}

		if (success)
		{
			if(LoadSucceededEvent != null)
				LoadSucceededEvent (this, EventArgs.Empty);
		}
		else
		{
			if(LoadFailedEvent != null)
				LoadFailedEvent (this, EventArgs.Empty);
		}
		
		Destroy(this); // dispose
	}

	//@Properties /
	
	public WWW www 
	{
		get { 
			return _www;  
		}
	}
	
	//@Properties: Private /
	private WWW _www;
	private int _maxFailedAttempts = 3; 
	private float _secondsTimeout = 15f;
	private float _retryInterval;
	private WWWForm _form;
	private string _baseUrl;
	private bool _makeUrlUnique;
}
