using KillType = KillParams.KillType;
using UnityEngine;

/// <summary>
/// Kill feed: a copy of the inactive prototype per death, under this object, for a few seconds.
/// </summary>
public class DeathMessageQueue : MonoBehaviour {
	[SerializeField]
	private KillReport killReportProto;
	[SerializeField]
	private float duration = 3f;

	public void Enqueue(string killerName, string killeeName) {
		Show(killerName, killeeName, KillType.GUN);
	}

	public void EnqueueBoundsDeath(string playerName) {
		Show(string.Empty, playerName, KillType.WALL);
	}

	private void Show(string killerName, string killeeName, KillType killType) {
		KillReport report = Instantiate(killReportProto, transform);
		report.SetContents(killerName, killeeName, killType);
		report.gameObject.SetActive(true);
		Destroy(report.gameObject, duration);
	}
}
