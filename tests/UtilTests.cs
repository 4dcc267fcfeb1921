/*
 * Checks Util helpers against known answers. 3725 seconds is 1 h 2 min 5 s, giving "1:02:05". 11
 * to 13 take "th". The sign of the angle follows the up axis.
 */
using UnityEngine;
using Xunit;

public class UtilTests
{
	[Fact]
	public void TimesOrdinalsSignedAnglesAndWeightedChoices()
	{
		Assert.Equal("1:02:05", Util.TimeToString(3725f));

		Assert.Equal(new[] { "1st", "2nd", "3rd", "11th", "12th", "13th", "22nd" },
			System.Array.ConvertAll(new[] { 1, 2, 3, 11, 12, 13, 22 }, n => n.OrdinalSuffix()));

		Assert.Equal(90f, Util.AngleSigned(Vector3.forward, Vector3.right, Vector3.up), 3);
		Assert.Equal(-90f, Util.AngleSigned(Vector3.forward, new Vector3(-1f, 0f, 0f), Vector3.up), 3);

		// The seed makes the draws repeatable, and none of 500 draws with weights 0, 1, 0, 2 may
		// pick a zero-weight entry.
		Random.InitState(1);
		string[] choices = { "never", "one", "never", "two" };
		for (int i = 0; i < 500; i++)
		{
			Assert.NotEqual("never", Util.WeightedChoice(new[] { 0f, 1f, 0f, 2f }, choices));
		}
	}
}
