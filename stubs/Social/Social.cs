// Stand-in for the engine's social API: one local user, signed in on request. Its id and name come
// from the settings GAME_USER_ID and GAME_USER_NAME; with no id it is the engine's local user "1000".
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		string id { get; }
		string userName { get; }
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
	}

	public interface ILeaderboard { }
}

namespace UnityEngine {
	public static class Social {
		class Local : ISocialPlatform, ILocalUser {
			public Local() { Engine.onReset += () => authenticated = false; }
			public ILocalUser localUser => this;
			public string id => Environment.GetEnvironmentVariable("GAME_USER_ID") ?? "1000";
			public string userName => Environment.GetEnvironmentVariable("GAME_USER_NAME") ?? "Player";
			public bool authenticated { get; private set; }
			public void Authenticate(Action<bool> callback) {
				authenticated = true;
				callback(true);
			}
		}

		public static ISocialPlatform Active { get; } = new Local();
		public static ILocalUser localUser => Active.localUser;
	}
}
