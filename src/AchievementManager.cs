using Steamworks;

/// <summary>
/// Sets Steam achievements and stores them at once.
/// </summary>
public class AchievementManager : Singleton<AchievementManager>
{
    public void setAchievement(string id)
    {
        SteamUserStats.SetAchievement(id);
        SteamUserStats.StoreStats();
    }
}
