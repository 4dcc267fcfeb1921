/*
 * Networked mine that its owner lobs to a target point along a curved arc. On landing, it checks
 * its blast sphere for any other player and explodes if one is there. A trigger contact with a
 * non-owner player after landing, or a StartTimer timeout, also sets it off. An explosion runs the
 * visual RPC on all clients, sends one HitCheck per distinct player in range and schedules network
 * destruction; a 10 second failsafe from Start also destroys it. Clients that do not own it follow
 * the position and rotation streamed by OnPhotonSerializeView.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Mine : Photon.MonoBehaviour {

    [SerializeField]
    private SphereCollider collider = null;

    [SerializeField]
    private ParticleSystem radiusEffect = null;

    [SerializeField]
    private GameObject explosionEffects = null;

    [SerializeField]
    private GameObject mineModel;

    [SerializeField]
    private Color friendlyColor;

    [SerializeField]
    private LayerMask explodeMask;

    [SerializeField]
    private float damage;

    [SerializeField]
    private AnimationCurve dropArc;

    [SerializeField]
    private Transform blastCenter;

    [SerializeField]
    private float blastRadius;

    /// <summary>
    /// Inspector scale of the model. Start shrinks the model to zero and Update grows it back
    /// toward this value.
    /// </summary>
    private Vector3 fullModelScale;
    private NetworkedPlayer owner;
    /// <summary>
    /// Guards Explode and OnTriggerEnter so effects and hits are sent at most once.
    /// </summary>
    private bool exploded = false;

    private bool dropping = false;
    private Vector3 startBasePosition;
    private Vector3 basePosition;
    private Vector3 targetBasePosition;

    private Quaternion startRotation;
    private float endRotationAngle;
    private Vector3 endRotationAxis;

    /// <summary>
    /// Straight-line launch-to-target distance. It turns travel progress into t from 0 to 1.
    /// </summary>
    private float distToTarget;

    [PunRPC]
    private void DoExplodeEffect()
    {
        mineModel.SetActive(false);
        radiusEffect.Stop();
        radiusEffect.Clear();
	
	foreach(ParticleSystem p in explosionEffects.GetComponentsInChildren<ParticleSystem>())
	{
		p.Play();
	}
    }

    void Start () {
        fullModelScale = mineModel.transform.localScale;
        mineModel.transform.localScale = Vector3.zero;
        // Radius particles start half a second later, and only if the model is still active then.
        StartCoroutine(WaitThenEnableRadiusEffect(0.5f));

        StartCoroutine(FailsafeDestroy(10f));
    }

    private IEnumerator FailsafeDestroy(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        StartCoroutine(SafeDestroy());
    }

    private IEnumerator WaitThenEnableRadiusEffect(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if (mineModel != null && mineModel.activeInHierarchy && radiusEffect != null)
        {
            radiusEffect.Play();
        }
    }

    private bool initialized;
    private Vector3 syncedPosition;
    protected Quaternion syncedRotation;

    /// <summary>
    /// The owner writes its transform each tick. Receivers store the values for Update to chase,
    /// but place the object directly on the first snapshot so it does not glide in from its spawn
    /// point.
    /// </summary>
    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            syncedPosition = this.transform.position;
            syncedRotation = this.transform.rotation;

            stream.SendNext(syncedPosition);
            stream.SendNext(syncedRotation);
        }
        else
        {
            syncedPosition = (Vector3)stream.ReceiveNext();
            syncedRotation = (Quaternion)stream.ReceiveNext();

            if (!initialized)
            {
                this.transform.position = syncedPosition;
                this.transform.rotation = syncedRotation;

                initialized = true;
            }
        }
    }

    private float t;
    private void Update () {
        // Remote copies snap when more than 5 units off; otherwise they ease in by 10 × deltaTime
        // each frame.
        if (!photonView.isMine)
        {
            if(Vector3.Distance(transform.position, syncedPosition) > 5f)
            {
                transform.position = syncedPosition;
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, syncedPosition, 10f * Time.deltaTime);
            }
            transform.rotation = Quaternion.Slerp(transform.rotation, syncedRotation, 10f * Time.deltaTime);

        }
        else if (dropping)
        {
            // Example: a distToTarget of 4 at 2 units per second takes 2 seconds. Halfway, t is
            // 0.5, the height is dropArc(0.5) × 0.5 above the straight path, and the mine has
            // turned 180° about its launch right axis.
            if (basePosition != targetBasePosition)
            {
                basePosition = Vector3.MoveTowards(basePosition, targetBasePosition, 2f * Time.deltaTime);
                t = Mathf.InverseLerp(0f, distToTarget, Vector3.Distance(startBasePosition, basePosition));
                transform.position = basePosition + dropArc.Evaluate(t) * Vector3.up * 0.5f;
                transform.rotation = (Quaternion.AngleAxis(Mathf.Lerp(0f, endRotationAngle, t), endRotationAxis) * startRotation);
            }
            else
            {
                // When the base reaches the target, the drop ends and TryExplode checks for
                // players already inside the blast radius.
                dropping = false;
                TryExplode();
            }
        }

        // The model moves toward full scale by at most 5 × deltaTime per frame.
        if (mineModel.transform.localScale != fullModelScale)
        {
            mineModel.transform.localScale = Vector3.MoveTowards(mineModel.transform.localScale, fullModelScale, 5f * Time.deltaTime);
        }

        // Once the model is hidden by the explosion RPC, the radius particles are stopped and
        // cleared as well.
        if (mineModel == null || !mineModel.activeInHierarchy)
        {
            if (radiusEffect != null && radiusEffect.isPlaying)
            {
                radiusEffect.Stop();
                radiusEffect.Clear();
            }
        }
    }

    private IEnumerator FlickerCollider()
    {
        if (collider != null)
        {
            collider.enabled = false;
        }

        yield return new WaitForEndOfFrame();

        if (collider != null)
        {
            collider.enabled = true;
        }
    }

    /// <summary>
    /// Called on the owner after spawn. It records the owner and launch state so Update's drop
    /// branch runs, and it enables the collider.
    /// </summary>
    public void Setup(NetworkedPlayer owner, Vector3 targetPos)
    {
        this.owner = owner;

        // A negative AiPhotonViewId on the owner tints the radius particles with friendlyColor.
        if (owner.AiPhotonViewId() < 0)
        {
            var main = radiusEffect.main;
            main.startColor = friendlyColor;
        }

        dropping = true;

        startBasePosition = transform.position;
        basePosition = transform.position;
        targetBasePosition = targetPos;
        distToTarget = Vector3.Distance(basePosition, targetBasePosition);

        startRotation = transform.rotation;
        endRotationAngle = 360f;
        endRotationAxis = transform.right;

        collider.enabled = true;
    }

    public void StartTimer(float timeout)
    {
        StartCoroutine(WaitThenExplode(timeout));
    }

    private IEnumerator WaitThenExplode(float timeout)
    {
        yield return new WaitForSeconds(timeout);

        Explode();
    }

    void OnTriggerEnter(Collider other)
    {
        if(owner == null || exploded)
        {
            return;
        }

        // Contacts during the drop are ignored; landing is handled by TryExplode instead.
        if (dropping) return;

        NetworkedPlayer hit = other.GetComponentInParent<NetworkedPlayer>();

        if(hit != null && hit != owner)
        {
            Explode();
        }
    }

    private void TryExplode()
    {
        // Trigger colliders count. The first non-owner player found is enough, since Explode does
        // the full scan.
        Collider[] cols = Physics.OverlapSphere(blastCenter.position, blastRadius, explodeMask, QueryTriggerInteraction.Collide);

        foreach(Collider col in cols)
        {
            NetworkedPlayer hit = col.GetComponentInParent<NetworkedPlayer>();

            if(hit != null && hit != owner)
            {
                Explode();
                return;
            }
        }
    }

    private void Explode()
    {
        if (exploded) return;
        exploded = true;

        photonView.RPC("DoExplodeEffect", PhotonTargets.All);

        Collider[] cols = Physics.OverlapSphere(blastCenter.position, blastRadius, explodeMask, QueryTriggerInteraction.Collide);
        // One player can have several colliders in the sphere; this list makes sure each player
        // gets a single HitCheck.
        List<NetworkedPlayer> hittedPlayers = new List<NetworkedPlayer>();

        foreach (Collider col in cols)
        {
            NetworkedPlayer hit = col.GetComponentInParent<NetworkedPlayer>();

            if (hit != null && hit != owner && !hittedPlayers.Contains(hit) && owner != null)
            {
                hittedPlayers.Add(hit);
                // HitCheck goes to the master client for AI players and to the view owner for
                // everyone else. It carries damage, mine position, the direction from mine to
                // player, the owner's view id, the owner's AI view id, a zero and the send time.
                hit.photonView.RPC("HitCheck", (hit is AIPlayer) ? PhotonNetwork.masterClient : hit.photonView.owner, new object[] { damage, transform.position, hit.transform.position - transform.position, owner.photonView.viewID, owner.AiPhotonViewId(), (double)0, PhotonNetwork.time });
            }
        }

        StartCoroutine(WaitThenDestroy(2f));
    }

    private IEnumerator WaitThenDestroy(float timeout)
    {
        yield return new WaitForSeconds(timeout);

        StartCoroutine(SafeDestroy());
    }

    /// <summary>
    /// Waits frame by frame until this client both owns the view and is master client, then calls
    /// PhotonNetwork.Destroy. The null checks end the wait if the object is gone first.
    /// </summary>
    private IEnumerator SafeDestroy()
    {
        while (this != null && this.gameObject != null && photonView != null && !(photonView.isMine && PhotonNetwork.isMasterClient)) yield return new WaitForEndOfFrame();
        if (this != null && this.gameObject != null && photonView != null) PhotonNetwork.Destroy(this.gameObject);
    }
}
