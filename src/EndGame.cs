using UnityEngine;

public class EndGame : MonoBehaviour
{
	/// <summary>
	/// Whole hours only, so a run of 1h59m qualifies and 2h00m does not.
	/// </summary>
	private void GameEnded()
	{
		if (StaticInstance<Timer>.Instance.RunTimer.Hours < 2)
		{
			StaticInstance<CollectablesManager>.Instance.AchievementCompleted(Achievements.CompleteGame2H, true);
		}
	}
}
