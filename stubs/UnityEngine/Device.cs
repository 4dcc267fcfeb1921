// Stand-in for the Unity engine: facts about this machine (SystemInfo, Network.player), layers (LayerMask), editor gizmos, canvas raycast filters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine;

public static class SystemInfo {
	/// <summary>
	/// These figures are read from Linux /proc files and are 0 where those files cannot be read,
	/// whereas Unity reports the machine's figures on every platform.
	/// </summary>
	public static int systemMemorySize => (int)(Proc("/proc/meminfo", "MemTotal") / 1024);
	/// <summary>
	/// This is always 0 here, unlike Unity, which reports the graphics memory.
	/// </summary>
	public static int graphicsMemorySize => 0;
	public static int processorFrequency => (int)Proc("/proc/cpuinfo", "cpu MHz");
	public static int processorCount => Environment.ProcessorCount;

	// The number after "key:" in a /proc file, or 0.
	static double Proc(string file, string key) {
		try {
			string line = File.ReadLines(file).FirstOrDefault(l => l.StartsWith(key));
			if (line != null) return double.Parse(line.Substring(line.IndexOf(':') + 1).Trim().Split(' ')[0], CultureInfo.InvariantCulture);
		} catch (IOException) { }
		return 0;
	}
}

public struct NetworkPlayer {
	public string ipAddress, externalIP;
}

public static class Network {
	public static NetworkPlayer player {
		get {
			string ip = NetworkInterface.GetAllNetworkInterfaces()
				.Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				.SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
				.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? IPAddress.Loopback.ToString();
			return new NetworkPlayer { ipAddress = ip, externalIP = ip };
		}
	}
}

[Serializable]
public struct LayerMask {
	int mask;

	public static implicit operator int(LayerMask m) => m.mask;
	public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

	public static int NameToLayer(string layerName) => Engine.layers.FirstOrDefault(p => p.Value == layerName, new KeyValuePair<int, string>(-1, null)).Key;
	public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
}

public static class Gizmos {
	public static Color color;
	public static void DrawSphere(Vector3 center, float radius) { }
}

public interface ICanvasRaycastFilter {
	bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
}
