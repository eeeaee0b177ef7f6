/*
 * Scene names as enum values, numbered 0 to 2 in declaration order.
 */
namespace Scenes
{
    public enum Names
    {
        MainMenu,
        CampaignSelect,
        LevelSelectScreenSection2
    }
}
