/*
 * Sound marker registered with ClipManager from Start until destroyed; it fires once the sweep
 * passes its x position minus 0.5.
 */
using UnityEngine;

public class Clip : MonoBehaviour {

	[SerializeField]
	AudioClip m_clip;

	public bool Played
	{
		get;
		set;
	}

	public float Time
	{
		get { return transform.position.x - 0.5f; }
	}

	public void Play ()
	{
		AudioSource.PlayClipAtPoint( m_clip, Vector3.zero );
		Played = true;
	}
	void Start ()
	{
		ClipManager.Register( this );
	}

	void OnDestroy ()
	{
		ClipManager.Deregister( this );
	}


}
