/*
 * Spawns a projectile through PUN and launches it on every client at a shared moment. Fire
 * broadcasts the position, rotation and fire delay, stamped with network time, and each receiver
 * shifts the delay before launching. Only the owner's copy handles triggers, either sending
 * HitCheck to the struck player's owner or exploding the projectile everywhere. Every copy
 * destroys itself 3 seconds after waking.
 */
using UnityEngine;
using System.Collections;

public class NetworkedProjectile : Photon.MonoBehaviour {
	public SphereCollider sphereCollider;
	Rigidbody rb;
	Timeline<Vector3> timeline;
	[SerializeField]
	float speed = 3.0f;

	public static NetworkedProjectile Create() {
		GameObject obj = PhotonNetwork.Instantiate ("Prefabs/NetworkedProjectile", new Vector3(0,-2f,0), Quaternion.identity, 0);

		return obj.GetComponent<NetworkedProjectile>();
	}

	public void Fire(Vector3 position, Quaternion rotation, double fireTime) {
		photonView.RPC ("FireRPC", PhotonTargets.All, position, rotation, fireTime, PhotonNetwork.time);
		PhotonNetwork.SendOutgoingCommands ();
	}

	[PunRPC]
	void FireRPC(Vector3 position, Quaternion rotation, double fireTime, double timeStamp) {
		if (!photonView.isMine) {
			// Remote copies adjust the delay using the sender's time stamp. A negative result
			// means the shot should already be in flight.
			fireTime += timeline.RelativeTime (timeStamp);
		}

		if (fireTime >= 0) {
			StartCoroutine(WaitThenFire(position, rotation, (float)fireTime));
		}
		else {
			transform.position = position;
			transform.rotation = rotation;
			// Late shots start further along their path. For example, fireTime -0.2 at speed 3
			// places the projectile 0.6 units forward of the firing point.
			transform.position += transform.forward * speed * (float)(-fireTime);
			rb.velocity = transform.forward * speed;
		}
	}

	IEnumerator WaitThenFire (Vector3 position, Quaternion rotation, float waitTime) {
		yield return new WaitForSeconds (waitTime);
		transform.position = position;
		transform.rotation = rotation;
		rb.velocity = transform.forward * speed;
	}

	[PunRPC]
	void Explode() {
		Destroy (this.gameObject);
	}
	

	void Awake() {
		timeline = new Timeline<Vector3> ();
		rb = GetComponent<Rigidbody> ();
		if (photonView.isMine) {
			Collider col = GetComponent<Collider>();
			if (col != null) {
				col.enabled = true;
			}
		}

		Destroy (this.gameObject, 3.0f);
	}

	void OnTriggerEnter(Collider c) {
		if (!photonView.isMine)
			return;
		
		NetworkedPlayer player = c.gameObject.GetComponent<NetworkedPlayer> ();
		if (player != null && !player.photonView.isMine) {
			player.photonView.RPC ("HitCheck", player.photonView.owner != null ? player.photonView.owner : PhotonNetwork.masterClient, transform.position, photonView.viewID, 0.0, PhotonNetwork.time);
			// Further contact with this player's collider is ignored, so the same player is not
			// reported again.
			Physics.IgnoreCollision (sphereCollider, c);
		}
		else {
			// Anything else, including the owner's own player, explodes the projectile on all
			// clients.
			photonView.RPC ("Explode", PhotonTargets.All);
		}

		PhotonNetwork.SendOutgoingCommands ();
	}
}
