// Stand-in for Control Freak's CFInput, which is not here: with no touch controls on screen it
// hands on to Unity's Input.
using UnityEngine;

public static class CFInput
{
	public static float GetAxisRaw ( string axisName )
	{
		return Input.GetAxisRaw( axisName );
	}

	public static bool GetKey ( KeyCode key )
	{
		return Input.GetKey( key );
	}

	public static bool GetKeyDown ( KeyCode key )
	{
		return Input.GetKeyDown( key );
	}
}
