using System.Collections;
using UnityEngine;

/// <summary>
/// The shrinking zone. Phase i waits zoneStartTimes[i] while the next safe zone shows, then moves
/// and shrinks the wall from zoneRadii[i] onto it over zoneShrinkTimes[i]; outside the wall a
/// player loses zoneDamages[i] of its health per second. The master picks each safe zone. The
/// phases run to the last radius; a shorter array repeats its last value.
/// </summary>
public class PlayAreaWall : Photon.MonoBehaviour {
	public static Vector3 playZoneCenter;
	private static float playZoneRadius;
	private static Vector3 safeZoneCenter;
	private static float safeZoneRadius;
	private static PlayAreaWall instance;

	[SerializeField]
	private SafeAreaLine safeAreaLine;

	private float damage;

	public static PlayAreaWall Instance() {
		return instance;
	}

	void Awake() {
		instance = this;
		playZoneCenter = transform.position;
		safeZoneCenter = playZoneCenter;
		playZoneRadius = Mathf.Infinity;
		safeZoneRadius = Mathf.Infinity;
	}

	public static bool IsInArea(Vector3 position, bool safeZoneOnly = false) {
		return ClosestInside(position, safeZoneOnly) == position;
	}

	/// <summary>
	/// The position itself when inside the zone, else the nearest point on its edge.
	/// </summary>
	public static Vector3 ClosestInside(Vector3 position, bool safeZoneOnly) {
		Vector3 center = safeZoneOnly ? safeZoneCenter : playZoneCenter;
		float radius = safeZoneOnly ? safeZoneRadius : playZoneRadius;
		Vector3 offset = new Vector3(position.x - center.x, 0f, position.z - center.z);
		if (offset.magnitude <= radius) {
			return position;
		}
		Vector3 inside = center + offset.normalized * radius;
		inside.y = position.y;
		return inside;
	}

	/// <summary>
	/// In AR mode only what is inside the play zone shows.
	/// </summary>
	public bool ArCullTest(Vector3 position) {
		return !GameController.arMode || IsInArea(position);
	}

	public float CurrentDamage() {
		return damage;
	}

	public void StartZone() {
		StartCoroutine(RunZone());
	}

	private IEnumerator RunZone() {
		while (!MatchManager.InGame() || TutorialManager.Current() != null && !TutorialManager.Current().ShouldDoPlayZone()) {
			yield return null;
		}
		if (TutorialManager.Current() != null) {
			playZoneCenter = TutorialManager.Current().zoneStartPosition.position;
		}
		ServerSideSettings.Settings settings = ServerSideSettings.CurrentSettings();
		float[] radii = settings.zoneRadii;
		int phases = radii.Length - 1;
		playZoneRadius = radii[0];
		SetSafeZone(playZoneCenter, playZoneRadius);
		ShowWall(true);
		for (int i = 0; ; i++) {
			damage = settings.zoneDamages[Mathf.Min(i, settings.zoneDamages.Length - 1)];
			if (i >= phases) {
				break;
			}
			if (PhotonNetwork.isMasterClient) {
				Vector3 center = playZoneCenter + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(0f, radii[i] - radii[i + 1]);
				photonView.RPC("SetSafeZone", PhotonTargets.All, center, radii[i + 1]);
			}
			MiniMap.Instance().ShowSafeZone();
			MiniMap.Instance().ShowTime();
			float shrinkTime = Time.time + settings.zoneStartTimes[Mathf.Min(i, settings.zoneStartTimes.Length - 1)];
			while (Time.time < shrinkTime) {
				int secondsLeft = Mathf.CeilToInt(shrinkTime - Time.time);
				MiniMap.Instance().UpdateTime(secondsLeft / 60, secondsLeft % 60);
				yield return null;
			}
			MiniMap.Instance().HideTime();
			Vector3 fromCenter = playZoneCenter;
			float fromRadius = playZoneRadius;
			float nextMapUpdate = 0f;
			for (float t = 0f; t < 1f; t += Time.deltaTime / settings.zoneShrinkTimes[Mathf.Min(i, settings.zoneShrinkTimes.Length - 1)]) {
				playZoneCenter = Vector3.Lerp(fromCenter, safeZoneCenter, t);
				playZoneRadius = Mathf.Lerp(fromRadius, safeZoneRadius, t);
				// the minimap follows once a second
				bool onMiniMap = Time.time >= nextMapUpdate;
				if (onMiniMap) {
					nextMapUpdate = Time.time + 1f;
				}
				ShowWall(onMiniMap);
				yield return null;
			}
			playZoneCenter = safeZoneCenter;
			playZoneRadius = safeZoneRadius;
			ShowWall(true);
		}
		MiniMap.Instance().HideSafeZone();
	}

	private void ShowWall(bool onMiniMap) {
		transform.position = playZoneCenter;
		transform.localScale = new Vector3(playZoneRadius, transform.localScale.y, playZoneRadius);
		if (onMiniMap) {
			MiniMap.Instance().UpdatePlayWall(playZoneCenter, playZoneRadius);
		}
	}

	[PunRPC]
	protected void SetSafeZone(Vector3 center, float radius) {
		safeZoneCenter = center;
		safeZoneRadius = radius;
		safeAreaLine.transform.position = center;
		safeAreaLine.SetRadius(radius);
		MiniMap.Instance().UpdateSafeZone(center, radius);
	}
}
