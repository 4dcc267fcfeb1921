// Stand-in for Photon PUN: the property table of the Photon client library.
using System.Collections.Generic;

namespace ExitGames.Client.Photon {
	// A missing key reads as null.
	public class Hashtable : Dictionary<object, object> {
		public new object this[object key] {
			get { object value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}
	}
}
