/*
 * Shows probe status on text meshes. Each frame, Update writes the current probe's fuel, or an
 * infinite label with an animation in SUPER mode, plus a fuel bar and the probe count, and blanks
 * them when there is no probe. ShowMessage needs Start to have set the instance first. It types a
 * message into the main text one character per step with a random beep, and raises PrintingMessage
 * until the full text appears.
 */
using UnityEngine;
using System.Collections;
public class FuelDisplay : MonoBehaviour {

	[SerializeField]
	TextMesh[] m_fuelText;

	[SerializeField]
	Transform m_fuelBar;

	[SerializeField]
	TextMesh[] m_probeText;

	[SerializeField]
	TextMesh[] m_mainText;

	[SerializeField]
	Renderer m_fader;

	[SerializeField]
	Animation m_superFuelAnimation;

	[SerializeField]
	AudioClip[] m_beeps;

	protected static FuelDisplay s_instance;

	public static void ShowMessage ( string s )
	{
		s_instance.StartCoroutine( s_instance._ShowMessage( s ) );
	}

	public static bool PrintingMessage
	{
		get;
		set;
	}

	protected void SetText ( TextMesh[] array, string s )
	{
		for (int i = 0; i < array.Length; i++)
		{
			array[i].text = s;
		}
	}

	protected IEnumerator _ShowMessage ( string message )
	{
		PrintingMessage = true;
		// The fader appears only for non-empty text, so ShowMessage(string.Empty) clears the text
		// and hides the fader.
		m_fader.enabled = message != string.Empty;
		for (int m = 0; m < message.Length; m++)
		{
			AudioSource.PlayClipAtPoint( m_beeps[Random.Range( 0, m_beeps.Length )], Vector3.zero, 0.25f );
			string s = message.Substring( 0, m );
			for (int i = 0; i < m_mainText.Length; i++)
			{
				m_mainText[i].text = s;
			}
			yield return new WaitForSeconds( 0.01f );
		}
		for (int i = 0; i < m_mainText.Length; i++)
		{
			m_mainText[i].text = message;
		}
		PrintingMessage = false;
	}

	void Start ()
	{
		s_instance = this;
	}

	void Update ()
	{
		if (Probe.CurrentProbe)
		{
			if (Probe.CurrentProbe.SUPER)
			{
				SetText( m_fuelText, "INFINITE seconds" );
				if (!m_superFuelAnimation.isPlaying)
				{
					m_superFuelAnimation.Play();
				}
			}
			else
			{
				SetText( m_fuelText, string.Format( "{0:0.00} seconds", Probe.CurrentProbe.Fuel ) );
			}

			// A fuel of 10 gives a full-height bar and 5 gives half; values above 10 stretch it
			// further.
			m_fuelBar.localScale = new Vector3( 1, Probe.CurrentProbe.Fuel / 10f, 1 );

			SetText( m_probeText, string.Format( "Probe # {0000}", ProbeManager.ProbeCount ) );
		}
		else
		{
			m_fuelBar.localScale = new Vector3( 1, 0, 1 );
			SetText( m_fuelText, string.Empty );
			SetText( m_probeText, string.Empty );
		}

	}
}
