/*
 * A networked grenade. The owning client runs its physics, times the fuse, deals area damage and
 * destroys it. Other clients keep it kinematic and ease it toward the pose streamed through
 * OnPhotonSerializeView. On the owner, collisions and water triggers send sound and splash RPCs to
 * everyone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Grenade : Photon.MonoBehaviour
{
  [SerializeField] private float damageRadius;
  [SerializeField] private AnimationCurve damageFalloffCurve;
  [SerializeField] private float maxDamage;
  [SerializeField] private float minDamage;

  [SerializeField] private Rigidbody rigidbody;
  /// <summary>
  /// Infinity means the grenade has not been thrown yet, so OnCollisionEnter stays silent until
  /// Throw runs.
  /// </summary>
  private float explodeTime = float.PositiveInfinity;
  private NetworkedPlayer thrower;

  // Interpolation values
  private Vector3 syncedPosition;
  private Quaternion syncedRotation;

  // Grenade avoids sensitive ears from sensory overload
  private float lastBounce;

  /// <summary>
  /// Allows only one water splash per throw; Throw resets it.
  /// </summary>
  private bool splashed;

  void Start()
  {
    if (!photonView.isMine)
    {
      // Remote copies move only by interpolation, so physics must not push them.
      rigidbody.isKinematic = true;
    }
  }

  private void Update()
  {
    // Each frame closes 10 × deltaTime of the remaining gap, about a sixth at 60 fps, so remote
    // motion is smoothed rather than snapped.
    if (!photonView.isMine)
    {
      // Interpolate
      transform.position = Vector3.Lerp(transform.position, syncedPosition, 10.0f * Time.deltaTime);
      transform.rotation = Quaternion.Slerp(transform.rotation, syncedRotation, 10.0f * Time.deltaTime);
    }
	}

  public void Throw(Vector3 position, Vector3 velocity, NetworkedPlayer thrower)
  {
    // Only the owner runs the throw; other clients get the position through serialization.
    if (!photonView.isMine)
    {
      return;
    }

    transform.position = position;
    transform.rotation = Random.rotation;
    rigidbody.velocity = velocity;

    splashed = false;
    this.thrower = thrower;

    // Don't collide with the player holding the grenade
    Collider[] throwerColliders = thrower.GetComponentsInChildren<Collider>();
    Collider[] myColliders = GetComponentsInChildren<Collider>();
    foreach (Collider c in throwerColliders)
    {
      foreach (Collider a in myColliders)
      {
        Physics.IgnoreCollision(c, a);
      }
    }

    // Explode after a number of seconds
    StartCoroutine(WaitThenExplode(1.60f));

    // Play sound from where we spawned, not where we end up
    photonView.RPC("PlayThrowSound", PhotonTargets.All, transform.position);
  }

  IEnumerator WaitThenExplode(float waitTime)
  {
    // Stored so that OnCollisionEnter can mute bounces in the last half second before the
    // explosion.
    explodeTime = Time.time + waitTime;
    yield return new WaitForSeconds(waitTime);

    // Do local explosive effect
    Arena.Current().photonView.RPC("DoGrenadeEffect", PhotonTargets.All, transform.position);

    List<NetworkedPlayer> hitPlayers = new List<NetworkedPlayer>();

    foreach (Collider playerCollider in Physics.OverlapSphere(transform.position, damageRadius, 1 << LayerMask.NameToLayer("Players")))
    {
      NetworkedPlayer p = playerCollider.GetComponentInParent<NetworkedPlayer>();
      // A player has several colliders on the Players layer, so this list keeps each player from
      // being damaged more than once.
      if (p != null && !hitPlayers.Contains(p))
      {
        hitPlayers.Add(p);

        // Distance maps to 0 at the centre and 1 at damageRadius. The falloff curve is read at
        // that value, and the result blends minDamage toward maxDamage; at half the radius the
        // curve is read at 0.5.
        float damage = Mathf.Lerp(minDamage, maxDamage, damageFalloffCurve.Evaluate(Mathf.InverseLerp(0, damageRadius, Vector3.Distance(transform.position, p.transform.position))));
        
        // Do half damage to ourselves
        if (p == thrower)
        {
          damage *= 0.5f;
        }

        // HitCheck runs on the hit player's owner, or on the master client when the view has no
        // owner.
        p.photonView.RPC("HitCheck",
          (p.photonView.owner != null ? p.photonView.owner : PhotonNetwork.masterClient),
          damage, transform.position, (p.transform.position - transform.position).normalized, thrower.photonView.viewID, thrower.AiPhotonViewId(), 0.0, PhotonNetwork.time);
      }
    }

    PhotonNetwork.Destroy(gameObject);
  }

  protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
  {
    // Position is written before rotation because the reading side casts the values in that same
    // order.
    if (stream.isWriting)
    {
      syncedPosition = transform.position;
      syncedRotation = transform.rotation;

      stream.SendNext(syncedPosition);
      stream.SendNext(syncedRotation);
    }
    else
    {
      syncedPosition = (Vector3)stream.ReceiveNext();
      syncedRotation = (Quaternion)stream.ReceiveNext();
    }
  }

  private void OnCollisionEnter(Collision c)
  {
    if (!photonView.isMine)
    {
      return;
    }

    // A bounce sounds only after a throw, not within 0.5 s of the explosion, and at most once
    // every 0.05 s.
    if (explodeTime != float.PositiveInfinity &&
      explodeTime - Time.time > 0.5f &&
      Time.time - lastBounce > 0.05f)
    {
      // Volume rises from 0 at a relative speed of 1 to full at 2, so an impact at 1.5 plays at
      // half volume.
      if (c.relativeVelocity.magnitude > 1.0f)
      {
        // Play on master client too so remote clients can hear it
        photonView.RPC("PlayBounceSound", PhotonTargets.All, transform.position, Mathf.InverseLerp(1f, 2f, c.relativeVelocity.magnitude));
        lastBounce = Time.time;
      }
    }
  }

  public void OnTriggerEnter(Collider other)
  {
    if (photonView.isMine)
    {
      if (!splashed && other.gameObject.layer == LayerMask.NameToLayer("Water"))
      {
        // Do local effect on all clients
        Arena.Current().photonView.RPC("DoGrenadeSplash", PhotonTargets.All, transform.position);
        splashed = true;
      }
    }
  }

  [PunRPC]
  protected void PlayBounceSound(Vector3 position, float volume)
  {
    SoundManager.PlaySoundAt(GameSound.Gameplay_Grenade_Bounce, position, volume);
  }

  [PunRPC]
  protected void PlayThrowSound(Vector3 position)
  {
    SoundManager.PlaySoundAt(GameSound.Gameplay_Grenade_Throw, position);
  }
}
