namespace Scenes
{
	// Scene names; ToString() gives the scene's name.
	public enum Names
	{
		MainMenu,
		CampaignSelect,
		LevelSelectScreenSection2
	}
}
