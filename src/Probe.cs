/*
 * Flies a probe: each frame it turns player input, or for a revived probe a pull toward the
 * current probe, into thrust that burns fuel, and animates the thruster, eye, pupil and sounds.
 * When fuel reaches zero outside SUPER mode, Die marks the probe dying and then dead, which
 * ProbeManager waits on before spawning the next. Setting Revived on a dead probe restores it, and
 * Update keeps its fuel full from then on.
 */
using UnityEngine;
using System.Collections;

public class Probe : MonoBehaviour {
  [SerializeField]
  private float m_thrustForce = 10.0f;
  [SerializeField]
  private Transform m_thrusterRoot;
  [SerializeField]
  private ParticleSystem m_thruster;
  [SerializeField]
  private Animation m_eyeAnimation;
  [SerializeField]
  private AnimationClip m_eyeAliveAnimationClip;
  [SerializeField]
  private AnimationClip m_eyeDeathAnimationClip;
  [SerializeField]
  private Transform m_pupil;
  [SerializeField]
  private float m_maxPupilDistance;
  [SerializeField]
  private float m_probeVelocityForMaxPupilDistance;
  [SerializeField]
  private AudioClip[] m_chirps;
  [SerializeField]
  private AudioClip[] m_deathCries;
  [SerializeField]
  private AudioClip[] m_impactNoises;
  [SerializeField]
  private Collider m_rechargeTrigger;
  [SerializeField]
  private Renderer m_superGlow;
  [SerializeField]
  private AudioSource m_warningAudio;

  /// <summary>
  /// Assigned in Awake, so the newest probe takes over input and becomes the target that revived
  /// probes follow.
  /// </summary>
  public static Probe CurrentProbe;

  public float Fuel { get; set; }
  
  public bool Dead {
    get { return m_dead; }
  }

  public bool Dying {
    get { return m_dying; }
  }

  public bool SUPER { get; set; }

  public bool Revived {
    get {
      return m_revived;
    }
    set {
      // Only a false-to-true change restores the probe: it clears both death flags, freezes all
      // rotation again after Die allowed spin about Z, and restarts the blinking that stopped at
      // zero fuel.
      if (value && !m_revived) {
        m_dead = false;
        m_dying = false;
        PlayChirp(3);

        transform.rotation = Quaternion.identity;
        GetComponent<Rigidbody>().constraints =
          RigidbodyConstraints.FreezePositionZ |
          RigidbodyConstraints.FreezeRotation;

        gameObject.layer = LayerMask.NameToLayer("Revived");

        StartCoroutine(Blinking());
      }

      m_revived = value;
    }
  }

  public bool Paused { get; set; }

  protected bool m_revived;
  protected bool m_dying;
  protected bool m_dead;

  private void Awake() {
    CurrentProbe = this;
  }

  private void Start() {
    PlayChirp(3);

    Fuel = 10;

    StartCoroutine(Blinking());
  }

  /// <summary>
  /// Replays the eye animation after a random 0.2 to 4 second wait, with a one-in-seven chance of a
  /// chirp, and ends the first frame Fuel is exactly zero.
  /// </summary>
  private IEnumerator Blinking() {
    m_eyeAnimation.clip = m_eyeAliveAnimationClip;
    m_eyeAnimation.Play();

    while (true) {
      if (Random.Range(0,7) == 0) {
        PlayChirp(1);
      }

      m_eyeAnimation.Play();

      float duration = Random.Range(0.2f, 4.0f);

      float t = 0.0f;

      while (t < duration) {
        yield return 1;
        if (Fuel == 0.0f)
          yield break;

        t += Time.deltaTime;
      }
    }
  }

  private void Update() {
    if (SUPER) {
      m_superGlow.enabled = true;
    }

    // Revived and SUPER probes are refilled every frame, so they never reach the death check
    // below.
    if (SUPER || Revived) {
      Fuel = 10;
      m_rechargeTrigger.gameObject.SetActive(true);
    }

    float dx = 0.0f;
    float dy = 0.0f;
    bool thrust = false;

    // Starting fuel is 10 and thrust burns one unit per second, so the warning covers the last 1.5
    // seconds of thrust.
    if (Fuel < 1.5f && !m_dying)
      m_warningAudio.volume = 0.5f;
    else
      m_warningAudio.volume = 0.0f;


    if (CurrentProbe == this) {
      dx = CFInput.GetAxisRaw("Horizontal");
      dy = CFInput.GetAxisRaw("Vertical");
      thrust = (dx != 0 || dy != 0) &&
        (Fuel > 0.0f && !CameraFollower.ShowingMap) &&
        !Paused;
    }
    else if (Revived) {
      // Aims at the current probe with up to one unit of random jitter, and thrusts only beyond
      // 1.66 units so followers stop short of it.
      Vector3 direction = CurrentProbe.transform.position - transform.position;
      direction += Random.insideUnitSphere;
      direction.z = 0.0f;

      dx = direction.normalized.x;
      dy = direction.normalized.y;

      thrust = direction.magnitude > 1.66f;
    }

    Vector3 controlDirection = new Vector3(dx, dy, 0).normalized;

    if (thrust) {
      GetComponent<Rigidbody>().AddForce(controlDirection * m_thrustForce);
    }

    if (thrust) {
      m_thrusterRoot.transform.LookAt(transform.position - controlDirection,
                                      Vector3.forward);
    }

    if (thrust && !m_thruster.isPlaying) {
      m_thruster.Play();  
    }

    if (!thrust && m_thruster.isPlaying) {
      m_thruster.Stop();
    }

    if (thrust) {
      // Volume changes by 10 per second, so the engine sound fades fully in or out in about 0.1 s.
      GetComponent<AudioSource>().volume += Time.deltaTime * 10.0f; 
    }
    else {
      GetComponent<AudioSource>().volume -= Time.deltaTime * 10.0f;
    }
    
    if (thrust) {
      Fuel = Mathf.Max(0.0f, Fuel - Time.deltaTime);
    }

    // Exact zero is reliable because the drain clamps at 0, and m_dying keeps Die from starting
    // twice.
    if (Fuel == 0.0f && !m_dying && !SUPER) {
      StartCoroutine(Die());
    }

    if (!m_dying) {
      // InverseLerp clamps to 0..1: if m_probeVelocityForMaxPupilDistance were 4, a speed of 2
      // puts the pupil half of m_maxPupilDistance along the velocity, and any speed of 4 or more
      // puts it at the full distance.
      float pupilMagnitude =
        Mathf.InverseLerp(0.0f, m_probeVelocityForMaxPupilDistance,
                          GetComponent<Rigidbody>().velocity.magnitude);

      m_pupil.localPosition =
        GetComponent<Rigidbody>().velocity.normalized * pupilMagnitude * m_maxPupilDistance;
    }
  }

  protected void OnCollisionEnter(Collision c) {
    float impactVelocity = c.relativeVelocity.magnitude;

    // Impacts below 0.5 are silent and those of 8 or more are at full volume, while 4.25 gives
    // 0.5.
    float volume = Mathf.InverseLerp(0.5f, 8.0f, impactVelocity);

    AudioSource.PlayClipAtPoint(
      m_impactNoises[Random.Range(0, m_impactNoises.Length)], Vector3.zero,
      volume);

    if (impactVelocity > 2.0f && !m_dying)
      PlayChirp(1);
  }

  /// <summary>
  /// Dead is set about four seconds after dying starts: one second before the cry, then three more
  /// for the death animation.
  /// </summary>
  protected IEnumerator Die() {
    m_dying = true;

    yield return new WaitForSeconds(1.0f);

    AudioSource.PlayClipAtPoint(
      m_deathCries[Random.Range(0, m_deathCries.Length)], Vector3.zero);

    GetComponent<Rigidbody>().constraints =
      RigidbodyConstraints.FreezePositionZ |
      RigidbodyConstraints.FreezeRotationX |
      RigidbodyConstraints.FreezeRotationY;
    m_eyeAnimation.clip = m_eyeDeathAnimationClip;
    m_eyeAnimation.Play();

    yield return new WaitForSeconds(3.0f);

    m_dead = true;
  }

  protected void PlayChirp(int n) {
    StartCoroutine(_PlayChirp(n));
  }

  /// <summary>
  /// Plays n random chirps back to back, waiting out each clip's length.
  /// </summary>
  protected IEnumerator _PlayChirp(int n) {
    for (int i = 0; i < n; ++i) {
      AudioClip clip = m_chirps[Random.Range(0, m_chirps.Length)];
      AudioSource.PlayClipAtPoint(clip, Vector3.zero, 0.33f);
      yield return new WaitForSeconds(clip.length);
    }
  }
}
