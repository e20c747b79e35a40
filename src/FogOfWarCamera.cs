using UnityEngine;
using System.Collections;
public class FogOfWarCamera : MonoBehaviour {


	// Use this for initialization
	IEnumerator Start ()
	{
		Application.targetFrameRate = 30;

		GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
		GetComponent<Camera>().backgroundColor = Color.black;
		yield return 1;
		yield return 1;
		yield return 1;
		// Clears to black for the first three frames, then stops clearing so earlier frames
		// persist.
		GetComponent<Camera>().clearFlags = CameraClearFlags.Nothing;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
