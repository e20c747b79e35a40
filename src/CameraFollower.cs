/*
 * Drives an orthographic camera that follows the current probe, zooming out with probe speed while
 * it is alive and easing to a fixed size once it is dead. Map flies the camera to the origin at
 * size 128 and holds there while M is held or ForceMap is set. It then flies back to the probe.
 * s_showingMap suspends normal following for the whole trip.
 */
using UnityEngine;
using System.Collections;
public class CameraFollower : MonoBehaviour {

	protected static bool s_showingMap;

	public static bool ShowingMap
	{
		get { return s_showingMap; }
	}

	public static bool ForceMap
	{
		get;
		set;
	}


	[SerializeField]
	float m_minAliveOrthoSize = 5;

	[SerializeField]
	float m_minDeadOrthoSize = 5;

	[SerializeField]
	float m_maxOrthoSize = 10;

	[SerializeField]
	float m_probeVelocityForMaxSize = 10;

	[SerializeField]
	float m_orthoSizeChangeRate = 1;

	protected static CameraFollower s_instance;

	public static CameraFollower Instance
	{
		get { return s_instance; }
	}

	protected float m_minOrthoSize;
	protected float m_orthoVelocity;

	// Use this for initialization
	void Start ()
	{
		s_instance = this;
		m_minOrthoSize = m_minAliveOrthoSize;
	}
	
	// Update is called once per frame
	void Update () 
	
	{
		// && binds tighter than ||, so the map opens either on an M press with a living probe, or
		// whenever ForceMap is set; both cases require the map not to be showing already.
		if (CFInput.GetKeyDown(KeyCode.M) && !s_showingMap && Probe.CurrentProbe && !Probe.CurrentProbe.Dead || ForceMap && !s_showingMap)
		{
			StartCoroutine(Map());
		}

		if (!s_showingMap && Probe.CurrentProbe)
		{

			Vector3 player = Probe.CurrentProbe.transform.position - Vector3.forward * 10f;

			// Moves at most one world unit per frame toward a point 10 units back along z from the
			// probe.
			transform.position = Vector3.MoveTowards( transform.position, player, 1 );

			if (!Probe.CurrentProbe.Dead)
			{
				// With the default speed limit of 10, a speed of 5 gives frac 0.5 and, with sizes
				// 5 and 10, a target of 7.5; speeds of 10 or more clamp to the maximum size.
				float frac = Mathf.InverseLerp ( 0, m_probeVelocityForMaxSize, Probe.CurrentProbe.GetComponent<Rigidbody>().velocity.magnitude);

				float target = Mathf.Lerp( m_minOrthoSize, m_maxOrthoSize, frac );

				GetComponent<Camera>().orthographicSize = Mathf.MoveTowards( GetComponent<Camera>().orthographicSize, target, m_orthoSizeChangeRate * Time.deltaTime );
			}
			else
			{
				GetComponent<Camera>().orthographicSize = Mathf.SmoothDamp(GetComponent<Camera>().orthographicSize, m_minDeadOrthoSize, ref m_orthoVelocity, 3);
			}
		}
	}

	IEnumerator Map()
	{
		s_showingMap = true;
		Vector3 target = -Vector3.forward * 10;
		Vector3 current = transform.position;

		float currentOrthoSize = GetComponent<Camera>().orthographicSize;
		float targetOrthoSize = 128;

		for (float t = 0; t < 1; )
		{
			transform.position = Vector3.Lerp( current, target, Mathf.SmoothStep( 0, 1, t ) );
			GetComponent<Camera>().orthographicSize = Mathf.Lerp( currentOrthoSize, targetOrthoSize, Mathf.SmoothStep( 0, 1, t ) );
			yield return 1;
			t += Time.deltaTime * 2;
		}

		while (CFInput.GetKey(KeyCode.M) || ForceMap)
		{
			yield return 1;
		}

		for (float t = 0; t < 1; )
		{
			// The probe's position is read again each frame, so the return flight ends on where
			// the probe is now.
			Vector3 player = Probe.CurrentProbe.transform.position - Vector3.forward * 10f;
			transform.position = Vector3.Lerp( target, player, Mathf.SmoothStep( 0, 1, t ) );
			GetComponent<Camera>().orthographicSize = Mathf.Lerp( targetOrthoSize, currentOrthoSize, Mathf.SmoothStep( 0, 1, t ) );
			yield return 1;
			t += Time.deltaTime * 2;
		}
		s_showingMap = false;
	}
}
