using System.Collections;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Leaderboards;
using UnityEngine;

/// <summary>
/// Signs in to the online services and keeps this player's achievements score on the leaderboard.
/// Each step of the start sends 0.1 of the loading bar, so with the services unreachable the bar
/// never finishes and the intro shows its error panel instead.
/// </summary>
public class LeaderboardScoreUploader : Singleton<LeaderboardScoreUploader>
{
    [SerializeField] private string leaderboardID = "achievements";

    public bool IsLoaded { get; private set; }

    private async void Start()
    {
        try
        {
            await UnityServices.InitializeAsync();
            StartCoroutine(SendLoadInformation());

            await AuthenticationService.Instance.SignInAnonymouslyAsync();
            StartCoroutine(SendLoadInformation());

            // AchievementController needs this player's entry, so a new player gets a score of 0.
            try
            {
                await LeaderboardsService.Instance.GetPlayerScoreAsync(leaderboardID);
            }
            catch
            {
                await LeaderboardsService.Instance.AddPlayerScoreAsync(leaderboardID, 0);
            }
            StartCoroutine(SendLoadInformation());

            IsLoaded = true;
            StartCoroutine(SendLoadInformation());
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            StartCoroutine(ShowError());
        }
    }

    public async Task<double> GetScoresAsync()
    {
        return (await LeaderboardsService.Instance.GetPlayerScoreAsync(leaderboardID)).Score;
    }

    public async void AddScores(double score)
    {
        await LeaderboardsService.Instance.AddPlayerScoreAsync(leaderboardID, score);
    }

    private static IEnumerator SendLoadInformation()
    {
        yield return new WaitUntil(() => IntroInitializeController.Instance != null);
        IntroInitializeController.Instance.AddLoadingPercent(0.1f);
    }

    private static IEnumerator ShowError()
    {
        yield return new WaitUntil(() => IntroInitializeController.Instance != null);
        IntroInitializeController.Instance.ShowLeaderboardError();
    }
}
