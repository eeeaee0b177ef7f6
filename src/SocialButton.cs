/*
 * On release of its own touch while still over the button, opens the achievements or leaderboard
 * UI, then lets the base class handle every release.
 */
using UnityEngine;
using UnityLib;

public class SocialButton : SimpleButton
{
    public SocialType ButtonType;
	
	public override void HandleTouchUp (TouchData tData)
	{
		
		
		if (tData.TouchId == mActiveTouchId)
		{
			
			if (mIsTouchOver) 
			{
				//button up logic
				switch(ButtonType)
				{
				case SocialType.Achievements:
					SocialManager.Instance.ShowAchievementUI();
					break;
				case SocialType.Leaderboard:
					SocialManager.Instance.ShowLeaderboardUI();
					break;
				}
			}
		}
		base.HandleTouchUp (tData);
	}
}
