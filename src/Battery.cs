/*
 * One-shot pickup: when a living probe enters the trigger, it hides itself and its glow and sets
 * the current probe's SUPER flag. After 10 seconds it pauses the probe to show one message,
 * resumes on a key, and 25 seconds later shows a second message the same way before enabling the
 * end text.
 */
using UnityEngine;
using System.Collections;

public class Battery : MonoBehaviour {

	[SerializeField]
	private string m_gotItMessage;

	[SerializeField]
	private string m_letsGoMessage;

	[SerializeField]
	AudioClip m_powerupSFX;

	[SerializeField]
	private Renderer m_glow;

	[SerializeField]
	private GameObject m_endText;

	protected bool m_gotit;

	void OnTriggerEnter ( Collider c )
	{
		// m_gotit is set before the coroutine starts, so a second contact cannot start the
		// sequence again.
		if (m_gotit)
		{
			return;
		}
		Probe p = c.gameObject.GetComponent<Probe>();
		if (p && !p.Dead && !p.Dying)
		{
			m_gotit = true;
			StartCoroutine( DoIt() );
		}
	}

	IEnumerator DoIt()
	{
		AudioSource.PlayClipAtPoint( m_powerupSFX, Vector3.zero );
		GetComponent<Renderer>().enabled = false;
		m_glow.enabled = false;

		Probe.CurrentProbe.SUPER = true;

		yield return new WaitForSeconds(10);

		Probe.CurrentProbe.Paused = true;
		FuelDisplay.ShowMessage( m_gotItMessage );
		// Keeps waiting while no key was pressed this frame or the text is still typing, so keys
		// pressed during typing are ignored.
		while (!Input.anyKeyDown || FuelDisplay.PrintingMessage)
		{
			yield return 1;
		}
		FuelDisplay.ShowMessage( string.Empty );
		Probe.CurrentProbe.Paused = false;
		yield return new WaitForSeconds( 25 );
		Probe.CurrentProbe.Paused = true;
		FuelDisplay.ShowMessage( m_letsGoMessage );
		while (!Input.anyKeyDown || FuelDisplay.PrintingMessage )
		{
			yield return 1;
		}
		FuelDisplay.ShowMessage( string.Empty );
		Probe.CurrentProbe.Paused = false;

		m_endText.SetActive(true);
	}
}
