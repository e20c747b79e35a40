/*
 * Sweeps a bar along x at one unit per second, playing each registered clip once the sweep passes
 * its Time. Every 10 seconds it rewinds and clears all Played flags so the pattern loops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ClipManager : MonoBehaviour {

	[SerializeField]
	GameObject m_bar;

	protected static List<Clip> s_clips = new List<Clip>();

	public static void Register ( Clip clip )
	{
		s_clips.Add( clip );
	}
	public static void Deregister ( Clip clip )
	{
		s_clips.Remove( clip );
	}

	// Use this for initialization
	IEnumerator Start () 
	{
		float time = 0;
		while (true)
		{

			time += Time.deltaTime;

			m_bar.transform.position = new Vector3( time, 0, 0 );

			foreach (Clip c in s_clips)
			{
				// A clip with Time 2.3 plays on the first frame where time exceeds 2.3.
				if (c.Time < time && !c.Played)
				{
					c.Play();
				}
			}
			if (time > 10)
			{
				time = 0;
				foreach (Clip c in s_clips)
				{
					c.Played = false;
				}
			}
			yield return 1;
		}
	}
}
