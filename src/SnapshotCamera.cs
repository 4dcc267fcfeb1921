/*
 * After its camera renders, tells highScoreSnapshot to process the snapshot.
 */
using UnityEngine;

public class SnapshotCamera : MonoBehaviour
{
	[SerializeField]
	private HighScoreSnapshot highScoreSnapshot;

	void OnPostRender()
	{
		highScoreSnapshot.ProcessSnapshot();	
	}
}
