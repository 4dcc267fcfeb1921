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
		this.killerName.text = killerName;

		// Kills by turrets, laser fences and mines show "AI" as the killee name.
		if(killType == KillType.TURRET ||
			killType == KillType.LASERFENCE ||
			killType == KillType.MINE)
		{
			this.killeeName.text = "AI";
		}
		else 
		{
			this.killeeName.text = killeeName;
		}
	}
}
