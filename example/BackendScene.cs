/*
 * Builds the backend object, which carries AfApi and AfApiAssigner, and the leaderboard view with
 * its UI object, three buttons and two Text tables.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    static partial void BuildBackend()
    {
        GameObject afApi = new GameObject("AfApi");
        afApi.AddComponent<AfApi>();
        afApi.AddComponent<AfApiAssigner>();

        LeaderboardView leaderboard = new GameObject("Leaderboard").AddComponent<LeaderboardView>();
        leaderboard.ThisUIObject = Child(leaderboard.gameObject, "LeaderboardUI");
        // The buttons are added to the view's list in this order: OnlineBtn, OfflineBtn, ExitBtn.
        AddButtons(leaderboard, leaderboard.ThisUIObject, "OnlineBtn", "OfflineBtn", "ExitBtn");
        leaderboard.winnersTable = Child(leaderboard.ThisUIObject, "Winners").AddComponent<Text>();
        leaderboard.recordsTable = Child(leaderboard.ThisUIObject, "Records").AddComponent<Text>();
        // FindObjectOfType gives null when there is no LocalStatisticsView, so one must already
        // exist when this runs.
        leaderboard.statistics = Object.FindObjectOfType<LocalStatisticsView>();
    }
}
