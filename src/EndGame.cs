using UnityEngine;

public class EndGame : MonoBehaviour
{
	/// <summary>
	/// The whole run counts, days included: a run of 1h59m qualifies, while 2h00m and 1d1h do not.
	/// </summary>
	private void GameEnded()
	{
		if (StaticInstance<Timer>.Instance.RunTimer.TotalHours < 2)
		{
			StaticInstance<CollectablesManager>.Instance.AchievementCompleted(Achievements.CompleteGame2H, true);
		}
	}
}
