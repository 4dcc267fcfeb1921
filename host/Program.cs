using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// The start: boots the game, then takes typed commands from a file named on the command line or
// from standard input. send <object> <method> [arg] taps a button wired to that method,
// press <object> presses the button on it, touch down|move|up <finger> <x> <y> touches the screen,
// spawn <x> <y> <z> sets where the player spawns next, pause / resume leave the app and come back to it,
// wait <seconds> runs the game for that long, show <object> prints its state, texts and renderers
// (show room: the room joined), quit ends.
public static class Program
{
	public static int Main(string[] args)
	{
		// Hosts the game's URLs name, pointed at servers on this machine: host=http://127.0.0.1:port,...
		foreach (string pair in (Environment.GetEnvironmentVariable("GAME_HOST_MAP") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			WWW.hostMap[pair.Split('=')[0]] = pair.Split('=')[1];
		}
		if (Environment.GetEnvironmentVariable("GAME_SEED") != null)
		{
			UnityEngine.Random.InitState(int.Parse(Environment.GetEnvironmentVariable("GAME_SEED")));
		}
		Boot.Start(Environment.GetEnvironmentVariable("GAME_PREFS") ?? "playerprefs.json");
		Run(args.Length > 0 ? File.OpenText(args[0]) : Console.In, Console.Out);
		return 0;
	}

	public static void Run(TextReader input, TextWriter output)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			if (words[0] == "quit")
			{
				break;
			}
			if (words[0] == "wait")
			{
				Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
			}
			else if (words[0] == "send")
			{
				GameObject target = GameObject.Find(words[1]);
				if (target == null)
				{
					output.WriteLine(words[1] + ": not found");
				}
				else
				{
					int opened = Application.openedUrls.Count;
					target.SendMessage(words[2], words.Length > 3 ? Arg(words[3]) : null);
					Engine.Step();
					for (int i = opened; i < Application.openedUrls.Count; i++)
					{
						output.WriteLine("opened " + Application.openedUrls[i]);
					}
				}
			}
			else if (words[0] == "press")
			{
				Button button = GameObject.Find(words[1])?.GetComponent<Button>();
				if (button == null)
				{
					output.WriteLine(words[1] + ": no button");
				}
				else
				{
					button.onClick.Invoke();
					Engine.Step();
				}
			}
			else if (words[0] == "touch")
			{
				Touch(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}
			else if (words[0] == "spawn")
			{
				// The player's spawn point in the next match, as the tutorial sets it.
				NetworkedPlayer.SetMySpawnPosition(Position(words, 1));
			}
			else if (words[0] == "key")
			{
				// A key released on the device: up for the next frame.
				Engine.KeyUp(Enum.Parse<KeyCode>(words[1]));
				Engine.Step();
			}
			else if (words[0] == "pause" || words[0] == "resume")
			{
				Engine.Pause(words[0] == "pause");
				Engine.Step();
			}
			else if (words[0] == "show")
			{
				Show(words[1], output);
			}
			else if (words[0] == "cloud")
			{
				Cloud.Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries), output);
			}
			else
			{
				output.WriteLine("unknown command: " + line);
			}
		}
		Engine.Quit();
	}

	// touch down|move|up <finger> <x> <y>: a finger at a screen position (pixels from the bottom left).
	static void Touch(string[] words)
	{
		int finger = int.Parse(words[2]);
		Vector2 position = new Vector2(float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture));
		if (words[1] == "down")
		{
			EasyTouch.TouchStart(finger, position);
		}
		else if (words[1] == "move")
		{
			EasyTouch.TouchMove(finger, position);
		}
		else
		{
			EasyTouch.TouchEnd(finger, position);
		}
		Engine.Step();
	}

	// The three numbers from words[first] on, as a world position.
	internal static Vector3 Position(string[] words, int first)
	{
		return new Vector3(float.Parse(words[first], CultureInfo.InvariantCulture), float.Parse(words[first + 1], CultureInfo.InvariantCulture), float.Parse(words[first + 2], CultureInfo.InvariantCulture));
	}

	static object Arg(string word)
	{
		int i;
		float f;
		bool b;
		return bool.TryParse(word, out b) ? b : int.TryParse(word, out i) ? i : float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : (object)word;
	}

	static void Show(string name, TextWriter output)
	{
		if (name == "room")
		{
			Room room = PhotonNetwork.room;
			output.WriteLine(room == null ? "room: none" : "room: version " + PhotonNetwork.gameVersion + ", max players " + room.MaxPlayers + ", settings " + room.customProperties["settings"]);
			return;
		}
		Transform found = Array.Find(Resources.FindObjectsOfTypeAll<Transform>(), t => t.name == name);
		if (found == null)
		{
			output.WriteLine(name + ": not found");
			return;
		}
		int count = Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == name).Length;
		output.WriteLine(name + ": " + (found.gameObject.activeInHierarchy ? "active" : "inactive") + (count > 1 ? " (" + count + ")" : ""));
		output.WriteLine("  at " + found.localPosition);
		foreach (Text text in found.GetComponentsInChildren<Text>())
		{
			output.WriteLine("  " + text.name + ": " + text.text);
		}
		foreach (Image bar in found.GetComponentsInChildren<Image>())
		{
			if (bar.fillAmount < 1f)
			{
				output.WriteLine("  " + bar.name + ": " + Mathf.RoundToInt(bar.fillAmount * 100f) + "%");
			}
		}
		foreach (Renderer renderer in found.GetComponentsInChildren<Renderer>())
		{
			output.WriteLine("  " + renderer.name + ": " + (renderer.enabled ? "shown" : "hidden"));
		}
	}
}
