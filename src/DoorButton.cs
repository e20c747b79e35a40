/*
 * One-shot trigger button: the first probe to enter primes a message unless m_messageToPrime is
 * -1, switches to the pressed material, and plays its own sound plus the door's animation and
 * sound.
 */
using UnityEngine;
public class DoorButton : MonoBehaviour {

	[SerializeField]
	GameObject m_door;

	[SerializeField]
	Material m_pressedMaterial;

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
			if (m_messageToPrime != -1)
			{
				ProbeManager.PrimeMessage( m_messageToPrime );
			}
			m_pressed = true;
			GetComponent<Renderer>().material = m_pressedMaterial;
			GetComponent<AudioSource>().Play();
			m_door.GetComponent<Animation>().Play();
			m_door.GetComponent<AudioSource>().Play();
		}
	}
}
