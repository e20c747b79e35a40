/*
 * Runs the game as one Start coroutine that shows two intro messages, each waiting for a key press
 * once printing has finished. It then loops forever, spawning a probe, waiting until that probe is
 * dead, forcing the map view and showing any primed message before the next spawn.
 */
using UnityEngine;
using System.Collections;

public class ProbeManager : MonoBehaviour {
  [SerializeField]
  private Transform m_spawnLocation;
  [SerializeField]
  private GameObject m_probePrefab;
  [SerializeField]
  private string[] m_messages;
  [SerializeField]
  private string m_introMessage;

  public static int ProbeCount { get; set; }

  protected static int s_primedMessage;
  protected static bool s_messagePrimed;

  /// <summary>
  /// Only the last primed index is kept, and it is shown once, after the next probe dies, as an
  /// index into m_messages.
  /// </summary>
  public static void PrimeMessage(int i) {
    s_primedMessage = i;
    s_messagePrimed = true;
  }

  private IEnumerator Start() {
    CameraFollower.ForceMap = false;

    yield return new WaitForSeconds(0.5f);

    FuelDisplay.ShowMessage(m_introMessage);

    while (!Input.anyKey || FuelDisplay.PrintingMessage) {
      yield return 1;
    }

    FuelDisplay.ShowMessage(string.Empty);

    yield return new WaitForSeconds(0.5f);

    FuelDisplay.ShowMessage(m_messages[0]);

    while (!Input.anyKey || FuelDisplay.PrintingMessage) {
      yield return 1;
    }

    FuelDisplay.ShowMessage(string.Empty);

    yield return new WaitForSeconds(1.0f);

    CameraFollower.Instance.transform.position =
      m_spawnLocation.position - Vector3.forward * 10;

    while (true) {
      Instantiate(m_probePrefab, m_spawnLocation.position, Quaternion.identity);

      ++ProbeCount;

      // Instantiate runs the new probe's Awake immediately, so CurrentProbe already refers to it
      // here.
      while (Probe.CurrentProbe != null && !Probe.CurrentProbe.Dead) {
        yield return 1;
      }

      CameraFollower.ForceMap = true;

      yield return new WaitForSeconds(0.25f);

      if (s_messagePrimed) {
        s_messagePrimed = false;

        FuelDisplay.ShowMessage(m_messages[s_primedMessage]);
        yield return new WaitForSeconds(0.5f);

        while (!Input.anyKey || FuelDisplay.PrintingMessage) {
          yield return 1;
        }

        FuelDisplay.ShowMessage(string.Empty);
      }

      CameraFollower.ForceMap = false;

      yield return 1;
    }
  }
}
