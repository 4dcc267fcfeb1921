/*
 * Round-trips changed settings through ToJson and FromJson, and checks that resurrect is written
 * under the short key "rst" and not its field name.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ServerSideSettingsTests
{
	[Fact]
	public void ToJsonThenFromJsonKeepsChangedValuesUnderShortKeys()
	{
		ServerSideSettings.Settings settings = new ServerSideSettings.Settings();
		settings.resurrect = false;
		settings.onlineMatchmakingLength = 12f;
		settings.maxPlayers = 9;

		string json = settings.ToJson();
		Assert.Contains("\"rst\"", json);
		Assert.DoesNotContain("\"resurrect\"", json);

		ServerSideSettings.Settings back = ServerSideSettings.Settings.FromJson(json);
		Assert.False(back.resurrect);
		Assert.Equal(12f, back.onlineMatchmakingLength);
		Assert.Equal(9, back.maxPlayers);
	}
}
