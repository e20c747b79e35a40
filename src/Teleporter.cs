/*
 * Sends any probe entering this trigger to m_teleportTo and plays a sound.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour {
  [SerializeField]
  private Transform m_teleportTo;

  private void OnTriggerEnter(Collider c) {
    Probe p = c.gameObject.GetComponent<Probe>();

    if (p) {
      GetComponent<AudioSource>().Play();
      p.transform.position = m_teleportTo.position;

      // Clearing velocity makes it arrive at rest.
      p.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
  }
}
