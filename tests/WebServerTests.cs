using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Each test starts its server from stubs/ on a free loopback port and stops it at the end.
public class WebServerTests : IDisposable
{
	Process server;

	// Runs the server in that folder of stubs/ and returns the port it prints once it listens.
	string Start(string folder, string command, string args)
	{
		string root = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "stubs", folder)))
		{
			root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
		}
		ProcessStartInfo start = new ProcessStartInfo(command, args) { WorkingDirectory = Path.Combine(root, "stubs", folder), RedirectStandardOutput = true, RedirectStandardError = true };
		start.Environment["DYNAMO_ENDPOINT"] = "http://127.0.0.1:0";
		server = Process.Start(start);
		server.BeginErrorReadLine();
		Match port;
		do
		{
			port = Regex.Match(server.StandardOutput.ReadLine() ?? throw new Exception(command + " ended"), @"127\.0\.0\.1\D+(\d+)");
		} while (!port.Success);
		return "http://127.0.0.1:" + port.Groups[1].Value;
	}

	public void Dispose()
	{
		server?.Kill(true);
		server?.WaitForExit();
		WWW.hostMap.Clear();
		Environment.SetEnvironmentVariable("GAME_USER_ID", null);
		Environment.SetEnvironmentVariable("DYNAMO_ENDPOINT", null);
	}

	static string NewPrefs()
	{
		return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	}

	[Fact]
	public void SettingsFetchedAtBootReplaceTheDefaults()
	{
		WWW.hostMap["settings-host.example"] = Start("web", "python3", "-u -m http.server 0 --bind 127.0.0.1");
		Boot.Start(NewPrefs());
		Engine.Run(1f);

		Assert.Equal(10, ServerSideSettings.CurrentSettings().maxPlayers);
		Assert.False(ServerSideSettings.CurrentSettings().crossPlay);
	}

	[Fact]
	public void BackupThenRestoreBringsBackTheCoins()
	{
		// The backup's endpoint is read once, when it is first used.
		Environment.SetEnvironmentVariable("DYNAMO_ENDPOINT", Start("dynamo", "node", "start.js") + "/");
		Environment.SetEnvironmentVariable("GAME_USER_ID", "7");
		// Signed in at boot, as on a fresh launch.
		AppAdvisory.social.LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED = false;
		Boot.Start(NewPrefs());
		Program.Run(new StringReader("wait 1\nsend GameController OnBackupUnlockablesPressed\nsend GameController OnCloudPromptAccept\nwait 1\n" +
			"send RewardBox OpenBox\nwait 3\nsend GameController OnRestoreUnlockablesPressed\nsend GameController OnCloudPromptAccept\nwait 1\n"), TextWriter.Null);

		Assert.Equal(40, GameController.numCoins);
		Assert.Equal(40, PlayerPrefs.GetInt("numCoins"));
	}
}
