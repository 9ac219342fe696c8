/*
 * Checks how tags and the stored best score decide outcomes. Each case retags a scene object or
 * sets BestScore, then triggers the game with Put or Press and asserts on score, health, level or
 * the drawn style.
 */
using UnityEngine;
using Xunit;

public class RuleTests : Play {
	/// <summary>
	/// Delivered to the nest, the tag decides the pay; cells stay at 10 except for plain cell,
	/// which gives 20.
	/// </summary>
	[Theory]
	[InlineData("trofi2", 2, 10)]
	[InlineData("enemy", 1, 10)]
	[InlineData("cell", 0, 20)]
	[InlineData("cell3enemy", 3, 10)]
	public void NestPaysTheFirstKindInTheTag(string tag, int food, int cells) {
		Engine.Frame();
		GameObject prey = GameObject.Find("Bee_larvae");
		prey.tag = tag;
		Score score = On<Score>("Hornet");
		score.CaptureOther(prey);
		Put(Hornet, new Vector3(0, 30, 45));
		Assert.Equal(new[] { food, cells }, new[] { score.food, score.cells });
		Assert.True(prey == null);
	}

	/// <summary>
	/// Touching the stump costs 2 of 50 only under the enemy and rock tags.
	/// </summary>
	[Theory]
	[InlineData("trofi1", 0)]
	[InlineData("cell", 0)]
	[InlineData("stump", 0)]
	[InlineData("noharm", 0)]
	[InlineData("enemy", 2)]
	[InlineData("rock", 2)]
	public void OnlyHarmfulTagsCostHealth(string tag, int loss) {
		Engine.Frame();
		GameObject stump = GameObject.Find("Stump");
		stump.tag = tag;
		Health health = On<Health>("Hornet");
		health.curHealth = 50;
		Put(Hornet, stump.transform.position);
		Assert.Equal(50 - loss, health.curHealth);
	}

	/// <summary>
	/// The old hornet is always destroyed, and gate1 gives level 1, while gate and gate0 give level
	/// 2.
	/// </summary>
	[Theory]
	[InlineData("gate1", 1)]
	[InlineData("gate", 2)]
	[InlineData("gate0", 2)]
	public void GateNumberPicksTheLevelElseTargetLevel(string tag, int level) {
		Engine.Frame();
		GameObject old = Hornet;
		GameObject.Find("Gate").tag = tag;
		Put(old, new Vector3(0, 30, -30));
		Assert.True(old == null);
		Assert.Equal(level, Application.loadedLevel);
	}

	/// <summary>
	/// A best score of 185 shows the 170 style, and 29 shows none.
	/// </summary>
	[Theory]
	[InlineData(29, "textGUIAchievmentNone")]
	[InlineData(30, "textGUIAchievment30")]
	[InlineData(185, "textGUIAchievment170")]
	[InlineData(250, "textGUIAchievment250")]
	public void StatisticsShowTheAchievementOfTheBestScore(int best, string style) {
		Engine.Frame();
		PlayerPrefs.SetInt("BestScore", best);
		Press("Pause", "textGUIStylePause");
		Press("Pause", "textGUIStyleStatitistics");
		Assert.NotNull(Shown("Pause", style));
	}
}
