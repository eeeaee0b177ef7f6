// Stand-in for the platform achievements/leaderboard service (Game Center / Play Games): logs and records what was shown.
using UnityEngine;

public class SocialManager {
	static SocialManager sInstance;
	public static SocialManager Instance { get { return sInstance ?? (sInstance = new SocialManager()); } }

	public static string LastShown;

	public void ShowAchievementUI() { Show("Achievements"); }

	public void ShowLeaderboardUI() { Show("Leaderboard"); }

	void Show(string ui) {
		LastShown = ui;
		Debug.Log("Social: show " + ui);
	}
}
