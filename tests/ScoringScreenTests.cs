/*
 * xUnit tests that drive the assembled scoring scene frame by frame and check what it shows and
 * what it leaves in GlobalGameData. xUnit makes a new instance per test, so each test builds a
 * fresh scene, whose load destroys what the previous test left. Tests run one at a time because
 * the scene list, time, tweens and data singletons are static and shared. Results carry a 10000
 * base reward, so a stat share of 0.15 is 1500 renown.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Data;
using BeastBreaker.Example;
using BeastBreaker.Scoring;
using BeastBreaker.Shared;
using BeastBreaker.Shared.StatTracking;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BeastBreaker.Tests
{
    public class ScoringScreenTests
    {
        /// <summary>
        /// The views a victory brings to full alpha, in the order the tests expect.
        /// </summary>
        private static readonly string[] victoryViews =
            { "Title", "RenownMeter", "TotalRenown", "NextLevel", "TrackingStatsTitle", "StatView", "BattleStatsTitle", "CollectedMotes", "MoteView", "Companion", "ReturnHome" };

        private readonly ScoringScreenViewController controller = ScoringScene.Build();

        public ScoringScreenTests()
        {
            GlobalGameData.I.NewGame();
            // Runs Awake on every built object and a first Update before any result arrives.
            EngineLoop.RunFrame();
        }

        private static StatData Stat(int id, float renownPerUnit, int amount, bool showInList = true) =>
            new StatData(id, $"Stat{id}", renownPerUnit, showInList, null) { amount = amount };

        private void Receive(EndCondition endCondition, StatData[] trackingStats, params StatData[] battleStats)
        {
            var beast = ScriptableObject.CreateInstance<BeastIdentity>();
            beast.displayName = "Wyrm";
            // Run installs the frame loop's SynchronizationContext during the call, so
            // continuations of awaited Tasks are queued and run at the end of a frame.
            EngineLoop.Run(() => controller.OnReceivedData(new SceneData(new ExpeditionData { renownReward = 10000 },
                new TrackingData { beastIdentity = beast, stats = trackingStats },
                new BattleData { stats = battleStats, endCondition = endCondition })));
        }

        /// <summary>
        /// The tracked share is 3 × 0.05 = 0.15 (1500) and the battle share is 3 × 0.0625 = 0.1875
        /// (1875). The stat with id 3 earns nothing and is unlisted.
        /// </summary>
        private void ReceiveVictory() => Receive(EndCondition.BeastDefeated, new[] { Stat(0, 0.05f, 3) }, Stat(1, 0.0625f, 3), Stat(3, 0f, 9, false));

        private List<string> PlayRecordingShownViews()
        {
            var shown = new List<string>();
            // Records each view the first time it reaches full alpha, so the list gives the order
            // in which views finished fading in.
            for (var frame = 0; frame < 10000 && controller.enabled; frame++)
            {
                EngineLoop.RunFrame();
                shown.AddRange(ScoringScene.ShownViews().Except(shown));
            }
            return shown;
        }

        private static void PressAnyKey()
        {
            Input.anyKeyDown = true;
            EngineLoop.RunFrame();
        }

        private static void ClickReturnHome()
        {
            // Inside Run so Task continuations from the click are queued for the frame loop; the
            // next frame completes any scene load the click requested.
            EngineLoop.Run(() => Object.FindObjectsOfType<Button>().Single().onClick.Invoke());
            EngineLoop.RunFrame();
        }

        private class MainMapReceiver : MonoBehaviour, ISceneDataReceiver
        {
            public SceneData data;

            public void OnReceivedData(SceneData data) => this.data = data;
        }

        [Fact]
        public void VictoryListsTheShownStatsAndFadesTheViewsInOneAfterAnother()
        {
            ReceiveVictory();

            Assert.Equal(victoryViews, PlayRecordingShownViews());
            // 1500 + 1875 on the 10000 base makes 13375, and 0.1875 shows as +18%. The unlisted
            // stat has no row, and its nine motes give one spark.
            Assert.Equal(new[] { "Title: Wyrm vanquished!", "TotalRenown: 13375", "NextLevel: 20000", "StatName: Stat0 - 3", "StatRenown: +15%", "StatName: Stat1 - 3", "StatRenown: +18%", "SparkCount: 1" },
                ScoringScene.ShownTexts());
            Assert.False(controller.enabled);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RenownPastTheNextLevelRaisesTheLevelAndCarriesTheRestWhetherPlayedOrSkipped(bool skipHalfWay)
        {
            // 15000 + 13375 = 28375 passes the 20000 needed, leaving 8375 exp at level 1.
            GlobalGameData.I.avatarData.renownExp = 15000;
            ReceiveVictory();
            // Right after the result arrives, the total shows only the 10000 base reward.
            Assert.Contains("TotalRenown: 10000", ScoringScene.ShownTexts());

            // 300 frames, five seconds at 1/60 s each, leave the report part-way through before
            // the optional key press.
            for (var frame = 0; frame < 300; frame++)
                EngineLoop.RunFrame();
            if (skipHalfWay)
                PressAnyKey();
            ScoringScene.PlayUntilDone(controller);

            Assert.Contains("TotalRenown: 13375", ScoringScene.ShownTexts());
            Assert.Equal(8375 / 20000f, ScoringScene.Fill("RenownMeter"));
            ClickReturnHome();
            Assert.Equal((1, 8375), (GlobalGameData.I.avatarData.renownLevel, GlobalGameData.I.avatarData.renownExp));
        }

        [Theory]
        [InlineData(3, "SparkCount: 1", 0.125f)]
        [InlineData(2, "SparkCount: 0", 0f)]
        public void NineMotesOfTheStatWithId3MakeOneSparkAndAFillOfOneEighth(int statId, string sparkCount, float moteFill)
        {
            // The expectations treat only id 3 as motes: nine give one spark and a 0.125 fill,
            // while id 2 gives neither and floats no pings.
            Receive(EndCondition.PlayerDied, new StatData[0], Stat(statId, 0f, 9));
            var pingsFloated = false;
            for (var frame = 0; frame < 10000 && controller.enabled; frame++)
            {
                EngineLoop.RunFrame();
                // A ping counts as floated once its anchored y rises above 0.
                pingsFloated |= Object.FindObjectsOfType<PingView>().Any(x => ((RectTransform)x.transform).anchoredPosition.y > 0);
            }

            Assert.Equal(statId == 3, pingsFloated);
            Assert.Empty(Object.FindObjectsOfType<PingView>());
            Assert.Contains(sparkCount, ScoringScene.ShownTexts());
            Assert.Equal(moteFill, ScoringScene.Fill("MoteFill"));
        }

        [Theory]
        [InlineData(EndCondition.PlayerDied, "Title: The Wyrm defeated you in battle!", "PlayerDiedText")]
        [InlineData(EndCondition.BeastRampaged, "Title: The Wyrm has rampaged!", "BeastRampagedText")]
        public void DefeatAndRampageShowTheirTextInsteadOfRenownAndStats(EndCondition endCondition, string title, string endText)
        {
            Receive(endCondition, new[] { Stat(0, 0.05f, 3) }, Stat(1, 0.0625f, 3));

            // A loss shows none of the renown meter, totals or stat lists, even though the given
            // stats would earn renown.
            Assert.Equal(new[] { "Title", endText, "CollectedMotes", "MoteView", "Companion", "ReturnHome" }, PlayRecordingShownViews());
            Assert.Equal(new[] { title, "SparkCount: 0" }, ScoringScene.ShownTexts());
        }

        [Fact]
        public void AnyKeyWhileAReportPlaysShowsEveryViewWithItsFinalFigures()
        {
            ReceiveVictory();
            EngineLoop.RunFrame();
            PressAnyKey();
            Object.FindObjectsOfType<CollectedMotesView>().Single().Skip();

            Assert.False(controller.enabled);
            Assert.Equal(0.125f, ScoringScene.Fill("MoteFill"));
            Assert.Empty(victoryViews.Except(ScoringScene.ShownViews()));
            // With exp starting at 0, the meter shows 13375 out of the 20000 needed.
            Assert.Equal(13375 / 20000f, ScoringScene.Fill("RenownMeter"));
            Assert.Contains("TotalRenown: 13375", ScoringScene.ShownTexts());
            Assert.Contains("SparkCount: 1", ScoringScene.ShownTexts());
        }

        [Fact]
        public void AnyKeyBeforeAResultPlaysTheSampleBoarReport()
        {
            PressAnyKey();

            Assert.Equal(victoryViews, PlayRecordingShownViews());
            Assert.Equal("Title: Boar vanquished!", ScoringScene.ShownTexts()[0]);
            Assert.Equal(11, ScoringScene.ShownTexts().Count(x => x.StartsWith("StatRenown: +0%")));
            Assert.Equal(0.5f, ScoringScene.Fill("RenownMeter"));
        }

        [Fact]
        public void ReturnHomeAfterADefeatKeepsTheAvatarsRenownAndLoadsMainMap()
        {
            GlobalGameData.I.avatarData.renownExp = 15000;
            Receive(EndCondition.PlayerDied, new[] { Stat(0, 0.05f, 3) }, Stat(1, 0.0625f, 3));
            ScoringScene.PlayUntilDone(controller);
            MainMapReceiver receiver = null;
            // Handlers added to sceneLoaded run in the order they were added, so this one creates
            // the receiver ahead of any handler the click adds.
            void AddReceiver(Scene scene, LoadSceneMode mode) => receiver = new GameObject("Receiver").AddComponent<MainMapReceiver>();
            SceneManager.sceneLoaded += AddReceiver;
            ClickReturnHome();
            SceneManager.sceneLoaded -= AddReceiver;

            // A defeat grants no renown: level 0 and the 15000 exp set above are unchanged.
            Assert.Equal((0, 15000), (GlobalGameData.I.avatarData.renownLevel, GlobalGameData.I.avatarData.renownExp));
            Assert.Equal("MainMap", SceneManager.GetActiveScene().name);
            Assert.Equal(EndCondition.PlayerDied, receiver.data.GetData<BattleData>().endCondition);
            // Only the receiver's components remain, so the load destroyed every scoring object.
            Assert.All(Object.FindObjectsOfType<Component>(), x => Assert.Same(receiver.gameObject, x.gameObject));
        }

        [Fact]
        public void StatsHiddenFromTheListAreNotCountedAndNoTrackingStatsHidesTheTrackingList()
        {
            // Stat 2 would add 0.5 × 10000 = 5000 if it counted; the expected total is 10000 +
            // 1875 = 11875.
            Receive(EndCondition.BeastDefeated, new StatData[0], Stat(1, 0.0625f, 3), Stat(2, 0.5f, 1, false));

            Assert.DoesNotContain("TrackingStatsTitle", PlayRecordingShownViews());
            Assert.Equal(new[] { "Title: Wyrm vanquished!", "TotalRenown: 11875", "NextLevel: 20000", "StatName: Stat1 - 3", "StatRenown: +18%", "SparkCount: 0" },
                ScoringScene.ShownTexts());
        }
    }
}
