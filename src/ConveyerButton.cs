/*
 * Trigger button that, on the first probe contact, primes a message with ProbeManager and runs a
 * startup sequence. It plays its own sound at half pitch, then the startup clip at the first
 * engine. It then starts the background animations, the conveyor elements and the engine sounds,
 * and ramps engine pitch up from 0 over about one second.
 */
using UnityEngine;
using System.Collections;
public class ConveyerButton : MonoBehaviour {

	[SerializeField]
	ConveyerElement[] m_conveyerElements;

	[SerializeField]
	AudioSource[] m_engineAudio;

	[SerializeField]
	Material m_pressedMaterial;

	[SerializeField]
	AudioClip m_startupSFX;

	[SerializeField]
	Animation[] m_bgClips;

	protected bool m_pressed;

	[SerializeField]
	int m_messageToPrime = -1;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	void OnTriggerEnter ( Collider c )
	{
		if (m_pressed)
		{
			return;
		}
		Probe p = c.gameObject.GetComponent<Probe>();
		if (p)
		{
			ProbeManager.PrimeMessage( m_messageToPrime );
			StartCoroutine( DoIt() );
		}
	}
	IEnumerator DoIt()
	{
		// StartCoroutine runs this up to the first yield right away, so the flag is set before any
		// later trigger can arrive.
		m_pressed = true;
		GetComponent<Renderer>().material = m_pressedMaterial;
		GetComponent<AudioSource>().pitch = 0.5f;
		GetComponent<AudioSource>().Play();
		yield return new WaitForSeconds( 0.5f );
		AudioSource.PlayClipAtPoint( m_startupSFX, m_engineAudio[0].transform.position );
		yield return new WaitForSeconds( 1 );

		for (int i = 0; i < m_bgClips.Length; i++)
		{
			m_bgClips[i].Play();
		}

		for (int i = 0; i < m_conveyerElements.Length; i++)
		{
			m_conveyerElements[i].Go();
		}
		for (int i = 0; i < m_engineAudio.Length; i++)
		{
			m_engineAudio[i].Play();
		}
		for (float f = 0; f < 1; )
		{
			for (int i = 0; i < m_engineAudio.Length; i++)
			{
				m_engineAudio[i].pitch = f;
			}
			yield return 0;
			f += Time.deltaTime;
		}

	}
}
