/*
 * Scrolls the main texture vertically by m_speed per second of game time.
 */
using UnityEngine;

public class UVScroller : MonoBehaviour {
  [SerializeField]
  private float m_speed;
  
  private void Update() {
    GetComponent<Renderer>().material.
      SetTextureOffset("_MainTex", new Vector2(0, Time.time * m_speed));
  }
}
