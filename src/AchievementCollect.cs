/*
 * Marks one achievement as earned by reading the player's leaderboard score as an eight-digit
 * string of flags, one digit per achievement counted from the left. Only an unearned achievement
 * is uploaded, plays sound 2 and spawns its indicator. Instance is set in Awake, so callers can
 * reach it only after that.
 */
using System.Threading.Tasks;
using UnityEngine;

public class AchievementCollect : MonoBehaviour
{
    #region variables
    [SerializeField] private GameObject[] AchievementIndicators;
    [SerializeField] private Transform achievementParent;
    public static AchievementCollect Instance;

    #endregion

    private void Awake() => Instance = this;

    public async Task CompleteAchievementAsync(int ID)
    {
        var leaderboardScoreUploader = Singleton<LeaderboardScoreUploader>.Instance;
        var score = (await leaderboardScoreUploader.GetScoresAsync()).ToString();
        
        // Left-padding to eight digits turns a score of 101 into "00000101"; completing ID 2 then
        // gives "00100101", which is uploaded as 100101.
        var len = 8 - score.Length;
            for (var i = 0; i < len; i++)
                score = "0" + score;
        
        Debug.Log(score);
        
        if (score[ID] != '1')
        {
            score = score.Substring(0, ID) + "1" + score.Substring(ID+1, score.Length - ID - 1);
            leaderboardScoreUploader.AddScores(double.Parse(score));

            Singleton<SoundsController>.Instance.SpawnNewSound(2, true, rndPitchMin: 0.95f, rndPitchMax: 1.05f);

            Instantiate(AchievementIndicators[ID], achievementParent);
        }
    }
}
