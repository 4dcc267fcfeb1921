/*
 * Walks the local player past the building on a simulated stick and checks the visibility of the
 * roof panel and the waypoint at set times. It also checks that the two skin parts share one
 * material coloured with the head's skinColor.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class WorldTests
{
	// The player, in the skin of its head, spawns west of the building and walks east on the left stick.
	[Fact]
	public void ThePlayerWalksUnderTheRoofWhichHidesAndOnToTheWaypointWhichHides()
	{
		Boot.Start(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		UnityEngine.Random.InitState(1);
		// The spawn is set before Play so the match uses this fixed point at x 20, z -30.
		NetworkedPlayer.SetMySpawnPosition(new Vector3(20f, 0f, -30f));
		Program.Run(new StringReader("send StartMenu ToggleOnline\nsend PlayButton OnClick\nwait 15\n"), TextWriter.Null);
		GameObject panel = GameObject.Find("Roof").transform.GetChild(0).gameObject;
		GameObject waypoint = GameObject.Find("Waypoint");
		Renderer[] skin = Array.ConvertAll(NetworkedPlayer.myPlayer.GetBody().GetComponentsInChildren<SkinPart>(), p => p.GetComponent<Renderer>());
		Assert.Equal(2, skin.Length);
		Assert.Same(skin[0].sharedMaterial, skin[1].sharedMaterial);
		Assert.Equal(NetworkedPlayer.myPlayer.GetBody().GetComponentInChildren<Head>().skinColor, skin[0].sharedMaterial.color);

		// Finger 0 drags 200 px right and stays down, so the player keeps walking until TouchEnd.
		EasyTouch.TouchStart(0, new Vector2(300f, 300f));
		EasyTouch.TouchMove(0, new Vector2(500f, 300f));
		Engine.Run(1.2f);
		Assert.False(panel.activeSelf);
		Assert.True(waypoint.activeSelf);

		// After 4.6 seconds in all, the player is past the roof, so the panel shows again, and the
		// waypoint has been reached and hidden.
		Engine.Run(3.4f);
		EasyTouch.TouchEnd(0, new Vector2(500f, 300f));
		Assert.True(panel.activeSelf);
		Assert.False(waypoint.activeSelf);
	}
}
