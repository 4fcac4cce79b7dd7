using UnityEngine;

// this component can be used to make a GameObject multiscene-friendly, of course that is not legal to call
// DontDestroyOnLoad before Awake, so if you need some scripts to do things in OnAwake, your object will still
// be destroyed by the 2nd scene (assuming those scripts don't have Component_SurvivesBetweenScenes too).

public class Component_SurvivesBetweenScenes : MonoBehaviour {
	/// <summary>
	/// Until Start runs, a scene load still destroys this object.
	/// </summary>
	void Start() {
		DontDestroyOnLoad( gameObject );
	}
}
