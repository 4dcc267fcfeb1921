/*
 * Boots the game on a fresh prefs file and drives it either by advancing simulated time with
 * Engine.Run or by feeding text commands to Program.Run. It then checks the start menu's screens
 * and labels, and that prefs saved by quit are read back by the next boot on the same file.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
	static string NewPrefs()
	{
		// A random name in the temp folder that is not created here, so each boot uses a file no
		// other test has written.
		return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	}

	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<Text>().text;
	}

	[Fact]
	public void BootOpensTheStartMenuWithItsLocalizedLabels()
	{
		Boot.Start(NewPrefs());
		Engine.Run(1f);

		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
		Assert.True(GameObject.Find("StartScreen").activeSelf);
		Assert.Null(GameObject.Find("CharacterScreen"));
		Assert.Equal("SCORE", Text("ScoreLabel"));
		Assert.Equal("VERSION 0.1", Text("VersionText"));
	}

	[Fact]
	public void QuitSavesProgressAndTheNextBootReadsItBack()
	{
		string prefs = NewPrefs();
		Boot.Start(prefs);
		Program.Run(new StringReader("send StartMenu ToggleSound\nquit\n"), TextWriter.Null);
		string playerName = PlayerPrefs.GetString("playerName");
		Assert.True(File.Exists(prefs));

		Boot.Start(prefs);
		Engine.Run(1f);

		// Sound was toggled once before quit, so the reboot must restore volume 0 from the saved
		// file.
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(playerName, PlayerPrefs.GetString("playerName"));
		Assert.StartsWith("Player ", playerName);
	}
}
