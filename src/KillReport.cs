using KillType = KillParams.KillType;
using UnityEngine;
using UnityEngine.UI;

public class KillReport : MonoBehaviour 
{
	[SerializeField]
	Text killerName;
	[SerializeField]
	Text killeeName;
	[SerializeField]
	Image killIcon;

	public void SetContents(string killerName, string killeeName, KillType killType) 
	{
		this.killeeName.text = killeeName;

		// Kills by turrets, laser fences and mines show "AI" as the killer name.
		if(killType == KillType.TURRET ||
			killType == KillType.LASERFENCE ||
			killType == KillType.MINE)
		{
			this.killerName.text = "AI";
		}
		else 
		{
			this.killerName.text = killerName;
		}
	}
}
