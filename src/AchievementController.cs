/*
 * Shows, for each of eight achievements, whether the player has it and what share of all
 * leaderboard entries have it. It refreshes every 30 seconds while the menu runs. Each score is
 * read as an eight-digit flag string, the layout the achievement collector writes. Start either
 * launches the refresh loop or, when the score uploader isn't loaded, greys out and disables the
 * achievements button.
 */
using System.Threading.Tasks;
using TMPro;
using Unity.Services.Leaderboards;
using UnityEngine;
using UnityEngine.UI;

public class AchievementController : MonoBehaviour
{
    [Header("Leaderboard")] 
    [SerializeField] private string leaderboardID = "achievements";
    [SerializeField] private TextMeshProUGUI[] achievementPlayerPercentage;
    [SerializeField] private GameObject[] IconsLocked;
    [SerializeField] private GameObject[] IconsCompleted;

    [SerializeField] private Button Achievements;

    [SerializeField] private GameObject Panel;
    [SerializeField] private GameObject LoadingPlaceholder;

    [Header("Input Field")]
    [SerializeField] private TMP_InputField NameInputField;

    private async void Start()
    {
        if (Singleton<LeaderboardScoreUploader>.Instance.IsLoaded)
        {
            await UpdateLeaderboard();
        }
        else
        {
            Achievements.interactable = false;
            // The first child label is greyed so the disabled state is visible; disabling the
            // hover component stops its pointer handlers and scaling.
            Achievements.gameObject.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().color = new Color(0.7f, 0.7f, 0.7f, 0.9f);
            Achievements.GetComponent<ButtonInteractionController>().enabled = false;
        }
    }
    
    private async Task UpdateLeaderboard()
    {
        // The loop repeats only while the game runs and the uploader stays loaded, and each pass
        // shows the loading placeholder until fresh data arrives.
        while (Application.isPlaying && Singleton<LeaderboardScoreUploader>.Instance.IsLoaded)
        {
            try
            {
                Panel.SetActive(false);
                LoadingPlaceholder.SetActive(true);

                if (!Application.isPlaying) break;

                var scoresResponse = await LeaderboardsService.Instance.GetScoresAsync(leaderboardID);
                // Entries come a page at a time, so the next pages are added until all are counted.
                var page = scoresResponse;
                while (page.Results.Count > 0 && scoresResponse.Results.Count < page.Total)
                {
                    page = await LeaderboardsService.Instance.GetScoresAsync(leaderboardID, new GetScoresOptions { Offset = scoresResponse.Results.Count });
                    scoresResponse.Results.AddRange(page.Results);
                }

                var playerCount = scoresResponse.Results.Count;
                // With no entries the refreshes end here, before the per-player division below.
                if (playerCount == 0) break;

                Debug.Log(playerCount);
                // Holds one counter per achievement digit; each entry adds one at every position
                // holding '1'.
                var achievementPercentages = new int[8];
                foreach (var entry in scoresResponse.Results)
                {
                    var Score = entry.Score.ToString();
                    
                    // Left-padding with zeros makes position i mean achievement i, so "101"
                    // becomes "00000101".
                    var len = 8 - Score.Length;
                    for (var i = 0; i < len; i++)
                        Score = "0" + Score;
                    
                    Debug.Log(Score);
                    for (var i = 0; i < 8; i++)
                        if (Score[i] == '1') achievementPercentages[i]++;
                }
                
                // The player's own entry is fetched separately and decides whether the completed
                // or the locked icon shows for each achievement.
                var playerScoreResponse = await LeaderboardsService.Instance.GetPlayerScoreAsync(leaderboardID);
                var playerScoreStr = playerScoreResponse.Score.ToString();
                
                var len1 = 8 - playerScoreStr.Length;
                for (var i = 0; i < len1; i++)
                    playerScoreStr = "0" + playerScoreStr;
                
                for (var i = 0; i < 8; i++)
                {
                    if (playerScoreStr[i] == '1')
                    {
                        IconsCompleted[i].SetActive(true);
                        IconsLocked[i].SetActive(false);
                    }
                    else
                    {
                        IconsLocked[i].SetActive(true);
                        IconsCompleted[i].SetActive(false);
                    }
                }

                for (var i = 0; i < 8; i++)
                {
                    // The share is rounded to hundredths of a percent, and integer division by 100
                    // then drops the fraction: 3 of 7 players gives 4286 / 100 = 42%. Language 0
                    // picks the English text and any other value picks the second text.
                    achievementPlayerPercentage[i].text = Singleton<LanguageController>.Instance.Language == 0
                        ? $"{(Mathf.RoundToInt((float)achievementPercentages[i] / playerCount * 10000)) / 100}% of players have this achievement"
                        : $"Это достижение есть у {(Mathf.RoundToInt((float)achievementPercentages[i] / playerCount * 10000)) / 100}% игроков";
                }

                Panel.SetActive(true);
                LoadingPlaceholder.SetActive(false);

                // Waits 30 seconds before the next refresh, then stops if play mode ended
                // meanwhile.
                await Task.Delay(30 * 1000);
                if (!Application.isPlaying) break;
            }
            catch
            {
                // An error ends the refreshes and shows the panel again in place of the loading
                // placeholder, unless the menu has closed meanwhile.
                if (Panel != null)
                {
                    Panel.SetActive(true);
                    LoadingPlaceholder.SetActive(false);
                }
                break;
            }
        }
    }
}
