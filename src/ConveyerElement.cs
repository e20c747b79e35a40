/*
 * Sets a looping conveyor animation to phase m_offset / m_numberOfElements; for example, offset 2
 * of 8 sits a quarter through. Start samples that pose and stops, and Go restarts playback from
 * it.
 */
using UnityEngine;
public class ConveyerElement : MonoBehaviour {

	[SerializeField]
	float m_offset;

	[SerializeField]
	int m_numberOfElements;

	public void Go ()
	{
		GetComponent<Animation>().Stop();
		GetComponent<Animation>().Play();
		GetComponent<Animation>()[GetComponent<Animation>().clip.name].normalizedTime = m_offset / m_numberOfElements;
		GetComponent<Animation>().Sample();
		GetComponent<Animation>().Play();
	}

	void Start ()
	{
		GetComponent<Animation>().Stop();
		GetComponent<Animation>().Play();
		GetComponent<Animation>()[GetComponent<Animation>().clip.name].normalizedTime = m_offset / m_numberOfElements;
		GetComponent<Animation>().Sample();
		GetComponent<Animation>().Stop();
	}
	
}
