using System.IO;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	static bool Shown(string name)
	{
		GameObject found = GameObject.Find(name);
		return found != null && found.activeInHierarchy;
	}

	static void Press(string button)
	{
		Program.Run(new StringReader("press " + button + "\n"), TextWriter.Null);
	}

	// Runs until the prompt shows (the bots' fight may last its three minutes).
	static void Until(string prompt)
	{
		for (int i = 0; i < 400 && !Shown(prompt); i++)
		{
			Engine.Run(0.5f);
		}
		Assert.True(Shown(prompt), prompt);
	}

	[Fact]
	public void TheTutorialFromTheStartMenuReachesItsEndAndIsMarkedDone()
	{
		Boot.Start(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		Program.Run(new StringReader("send TutorialButton OnPressed true\n"), TextWriter.Null);
		Until("Prompt1");
		TutorialManager tutorial = TutorialManager.Current();

		// The first time, the skip screen stays until both its buttons are held for three seconds.
		Assert.True(Shown("TutorialScreen"));
		foreach (TutorialButton button in Object.FindObjectsOfType<TutorialButton>())
		{
			button.OnPointerDown(null);
		}
		Engine.Run(3.5f);
		Assert.False(Shown("TutorialScreen"));

		Press("Prompt1Accept");
		tutorial.PlayerMoved(25f);
		Until("Prompt2");
		Press("Prompt2Accept");
		tutorial.PlayerShot(2.5f);
		Until("Prompt3");

		// On an SMG the player takes it with the SMG slot's compare button.
		NetworkedPlayer.myPlayer.transform.position = Object.FindObjectOfType<GunPickup>().transform.position;
		Press("Prompt3Accept");
		Program.Run(new StringReader("send SMGCompare OnPress\nwait 2.5\n"), TextWriter.Null);
		Assert.True(Shown("Prompt4"));

		Press("Prompt4Accept");
		// On a piece of armour the player takes it with a press on its slot.
		foreach (ClothingPickup armor in Object.FindObjectsOfType<ClothingPickup>())
		{
			if (armor.IsHidden())
			{
				continue;
			}
			NetworkedPlayer.myPlayer.transform.position = armor.transform.position;
			Program.Run(new StringReader("wait 0.2\npress headSlot\npress faceSlot\npress bodySlot\npress legSlot\npress footSlot\npress backpackSlot\n"), TextWriter.Null);
		}
		Engine.Run(2f);
		Assert.True(Shown("Prompt5_a"));
		Press("Prompt5_aAccept");
		Until("Prompt5_b");
		Press("Prompt5_bAccept");
		Assert.Equal(4, Object.FindObjectsOfType<AIPlayer>().Length);
		Until("Prompt6");
		Assert.False(GameController.HasDoneTutorial());

		Press("Prompt6Accept");
		Assert.True(GameController.HasDoneTutorial());
		Engine.Run(3f);
		Assert.True(TutorialManager.Current() == null);
	}
}
