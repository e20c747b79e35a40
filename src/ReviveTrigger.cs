/*
 * Revives a dead probe that enters this trigger and ignores living ones.
 */
using UnityEngine;

public class ReviveTrigger : MonoBehaviour {
  private void OnTriggerEnter(Collider c) {
    Probe p = c.gameObject.GetComponent<Probe>();

    if (p && p.Dead) {
      p.Revived = true;
    }
  }
}
