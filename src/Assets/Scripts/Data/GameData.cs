/*
 * Plain data handed between scenes: the expedition's renown reward, tracking and battle stats, and
 * how the battle ended. The avatar's renown is kept in the GlobalGameData.I singleton.
 */
using BeastBreaker.Shared.StatTracking;

namespace BeastBreaker.Data
{
    public enum EndCondition
    {
        BeastDefeated,
        PlayerDied,
        BeastRampaged
    }

    public class ExpeditionData
    {
        public int renownReward;
    }

    public class TrackingData
    {
        public BeastIdentity beastIdentity;
        public StatData[] stats;
    }

    public class BattleData
    {
        public StatData[] stats;
        public EndCondition endCondition;
    }

    public class AvatarData
    {
        public int renownLevel;
        public int renownExp;
    }

    public class GlobalGameData
    {
        public static GlobalGameData I { get; } = new GlobalGameData();

        public AvatarData avatarData = new AvatarData();

        /// <summary>
        /// Replaces avatarData with a fresh AvatarData at level 0 and 0 exp; anything still holding
        /// the old object keeps its values.
        /// </summary>
        public void NewGame()
        {
            avatarData = new AvatarData();
        }
    }
}
