using UnityEngine;

/// <summary>
/// Unity component; Start and Update are called only while attached to an active GameObject.
/// </summary>
public class GameSocialClass : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
