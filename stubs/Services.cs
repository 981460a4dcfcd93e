// Stand-in for Unity Gaming Services (not the services): Core, Authentication and Leaderboards, kept in memory.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Leaderboards.Models;

namespace Unity.Services.Core
{
    public class RequestFailedException : System.Exception
    {
        public RequestFailedException(string message) : base(message) { }
    }

    public static class UnityServices
    {
        /// <summary>
        /// The host's side: when false, every call of the services fails as it does offline.
        /// </summary>
        public static bool Reachable = true;

        /// <summary>
        /// Answers on a later frame, as a request over the network does.
        /// </summary>
        internal static async Task Request()
        {
            await Task.Yield();
            if (!Reachable) throw new RequestFailedException("The services cannot be reached.");
        }

        public static Task InitializeAsync() => Request();
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new();
        public string PlayerId { get; private set; }

        /// <summary>
        /// This device's anonymous player stays the same across sign-ins.
        /// </summary>
        public async Task SignInAnonymouslyAsync()
        {
            await UnityServices.Request();
            PlayerId ??= "player-" + System.Guid.NewGuid().ToString("N");
        }
    }
}

namespace Unity.Services.Leaderboards.Models
{
    public class LeaderboardEntry
    {
        public string PlayerId { get; internal set; }
        public double Score { get; internal set; }
    }

    public class LeaderboardScoresPage
    {
        public int Total { get; internal set; }
        public List<LeaderboardEntry> Results { get; internal set; }
    }
}

namespace Unity.Services.Leaderboards
{
    public class GetScoresOptions
    {
        public int? Offset { get; set; }
    }

    public class LeaderboardsService
    {
        public static LeaderboardsService Instance { get; } = new();

        /// <summary>
        /// Leaderboard ID to player ID to score; the host may clear it or add other players.
        /// </summary>
        public readonly Dictionary<string, Dictionary<string, double>> Boards = new();

        private Dictionary<string, double> Board(string id) => Boards.TryGetValue(id, out var b) ? b : Boards[id] = new();

        public async Task<LeaderboardEntry> AddPlayerScoreAsync(string leaderboardId, double score)
        {
            await UnityServices.Request();
            Board(leaderboardId)[AuthenticationService.Instance.PlayerId] = score;
            return new LeaderboardEntry { PlayerId = AuthenticationService.Instance.PlayerId, Score = score };
        }

        public async Task<LeaderboardEntry> GetPlayerScoreAsync(string leaderboardId)
        {
            await UnityServices.Request();
            if (!Board(leaderboardId).TryGetValue(AuthenticationService.Instance.PlayerId ?? "", out var score))
                throw new RequestFailedException("Leaderboard entry not found.");
            return new LeaderboardEntry { PlayerId = AuthenticationService.Instance.PlayerId, Score = score };
        }

        /// <summary>
        /// One page of at most 10 entries, from Offset on.
        /// </summary>
        public async Task<LeaderboardScoresPage> GetScoresAsync(string leaderboardId, GetScoresOptions options = null)
        {
            await UnityServices.Request();
            var board = Board(leaderboardId);
            return new LeaderboardScoresPage
            {
                Total = board.Count,
                Results = board.Skip(options?.Offset ?? 0).Take(10)
                    .Select(p => new LeaderboardEntry { PlayerId = p.Key, Score = p.Value }).ToList()
            };
        }
    }
}
