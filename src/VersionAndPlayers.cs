/*
 * Cycles one UI text between a version label and an online player count, fading each in and out
 * through a step counter that Update advances one state at a time. Awake stores the text's colour
 * as the opaque target and starts the text fully transparent. After state 8 the counter returns to
 * 0 and the cycle repeats. The player count is shown only when the network is connected and ready,
 * not offline, and reports at least 10 players. Otherwise the version stays up and the check
 * repeats every 5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionAndPlayers : MonoBehaviour
{
	[SerializeField]
	private Text text;

	private Job cycleJob;

	private Color textOpaqueColor;

	private Color textClearColor;

	private int step;

	private float timeout;

	private int playerCount;

	private float lastDebug;

	private void Awake()
	{
		textOpaqueColor = text.color;
		textClearColor = new Color(text.color.r, text.color.g, text.color.b, 0f);
		text.color = textClearColor;
	}

	private void Update()
	{
		switch (step)
		{
		case 0:
			text.text = Localizer.String("gr_17", true, new string[] { NetworkManagerTorrinex.Instance().GameVersion().Replace("gr", string.Empty) });
			step++;
			break;
		case 1:
			if (text.color != textOpaqueColor)
			{
				text.color = Color.Lerp(text.color, textOpaqueColor, 5f * Time.deltaTime);
				break;
			}
			timeout = Time.time + 5f;
			step++;
			break;
		case 2:
			if (!(Time.time >= timeout))
			{
				break;
			}
			playerCount = PhotonNetwork.countOfPlayers;
			if (!PhotonNetwork.connectedAndReady || NetworkManagerTorrinex.IsInOfflineMode() || playerCount < 10)
			{
				timeout = Time.time + 5f;
			}
			else
			{
				step++;
			}
			break;
		case 3:
			if (text.color.a > 0.05f)
			{
				text.color = Color.Lerp(text.color, textClearColor, 5f * Time.deltaTime);
				break;
			}
			text.color = textClearColor;
			step++;
			break;
		case 4:
			// Step 2 moves on only when playerCount is at least 10, so the plural suffix is used
			// here.
			text.text = string.Format("{0} PLAYER{1} ONLINE", playerCount, (playerCount != 1) ? "S" : string.Empty);
			step++;
			break;
		case 5:
			if (text.color != textOpaqueColor)
			{
				text.color = Color.Lerp(text.color, textOpaqueColor, 5f * Time.deltaTime);
				break;
			}
			timeout = Time.time + 5f;
			step++;
			break;
		case 6:
			if (Time.time >= timeout)
			{
				step++;
			}
			break;
		case 7:
			if (text.color.a > 0.05f)
			{
				text.color = Color.Lerp(text.color, textClearColor, 5f * Time.deltaTime);
				break;
			}
			text.color = textClearColor;
			step++;
			break;
		case 8:
			step = 0;
			break;
		}
	}
}
