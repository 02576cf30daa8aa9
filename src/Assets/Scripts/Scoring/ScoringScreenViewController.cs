/*
 * Drives the end-of-expedition scoring screen. Scene data passed to OnReceivedData chooses which
 * panels appear and builds an ordered list of animated views, which PlayAnimation shows one after
 * another. While the views play, each stat shown by a list view adds its renown to the running
 * total and to the level bar, and the bar rolls over into levels. A key press skips the sequence
 * and sets the final values directly. The return-home button stores the computed renown on the
 * avatar when the beast was defeated, then changes scene.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using UnityAsync;
using BeastBreaker.Data;
using BeastBreaker.Shared;
using BeastBreaker.Shared.StatTracking;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Scoring
{
    public class ScoringScreenViewController : MonoBehaviour, ISceneDataReceiver
    {
        [SerializeField] private TMP_Text titleText = default;

        [SerializeField] private CanvasGroupFader titleFader = default;
        [SerializeField] private CanvasGroupFader playerDiedTextFader = default;
        [SerializeField] private CanvasGroupFader beastRampagedTextFader = default;
        [SerializeField] private TotalRenownView totalRenownView = default;

        [SerializeField] private GameObject renownMeter = default;
        [SerializeField] private StatsListView trackingStats = default;
        [SerializeField] private StatsListView battleStats = default;
        [SerializeField] private CollectedMotesView collectedMotesView = default;

        [SerializeField] private CanvasGroupFader companionFader = default;

        [SerializeField] private Button returnHomeButton = default;
        [SerializeField] private CanvasGroupFader returnHomeFader = default;

        /// <summary>
        /// Read from the scene data on every access, so it is only valid after OnReceivedData has
        /// stored sceneData.
        /// </summary>
        private int baseRenownReward => sceneData.GetData<ExpeditionData>().renownReward;

        private Resources.Resource totalRenown;
        private Resources.Resource nextLevel;
        private Resources.Resource actualRenown;
        private Resources.Resource level;

        /// <summary>
        /// Non-null only while PlayAnimation is running, including its initial delay; Update uses
        /// this to choose between starting and skipping.
        /// </summary>
        private CancellationTokenSource animationCanceller;

        /// <summary>
        /// Order in this list is the order PlayAnimation shows the views.
        /// </summary>
        private List<IAnimatedView> animatedViews;

        private SceneData sceneData;

        private void Awake()
        {
            level = new Resources.Resource(0, -1, false);
            totalRenown = new Resources.Resource(0, -1, false);
            // The renown needed per level is fixed here; both the rollover loop and the bar's
            // maximum read it.
            nextLevel = new Resources.Resource(20000, -1, false);
            // The bar's maximum is copied from nextLevel's amount at creation, so
            // OnActualRenownGain rolls over at 20000.
            actualRenown = new Resources.Resource(0, nextLevel.amount, true);

            // Subscribed once here and removed in OnDestroy; the list and mote subscriptions are
            // added later in OnReceivedData.
            actualRenown.onGain += OnActualRenownGain;
            returnHomeButton.onClick.AddListener(OnReturnHomeClicked);
        }

        private void OnDestroy()
        {
            trackingStats.onStatShown -= OnStatShown;
            battleStats.onStatShown -= OnStatShown;

            collectedMotesView.onMoteCountIncrease -= OnMoteCountIncrease;
            
            actualRenown.onGain -= OnActualRenownGain;
        }

        private void Update()
        {
            if (Input.anyKeyDown)
            {
                // With no animation running, a key press loads sample data through DebugPlay
                // instead of skipping.
                if (animationCanceller == null)
                {
                    DebugPlay();
                }
                else
                {
                    SkipAnimation();
                    // Disabling stops Update, so later key presses neither skip again nor start
                    // DebugPlay.
                    enabled = false;
                }
            }
        }

        /// <summary>
        /// Builds sample scene data for a fresh game with a 10000 base reward and a "Boar" beast,
        /// then runs the normal OnReceivedData path.
        /// </summary>
        private void DebugPlay()
        {
            GlobalGameData.I.NewGame();

            var expeditionData = new ExpeditionData { renownReward = 10000 };

            var beastIdentity = ScriptableObject.CreateInstance<BeastIdentity>();
            beastIdentity.displayName = "Boar";

            var trackingData = new TrackingData
            {
                beastIdentity = beastIdentity,
                stats = new[]
                {
                    new StatData(0, "Beast traits discovered", 0.05f, true, null),
                    new StatData(0, "Corruption Pools remaining", 0.05f, true, null),
                    new StatData(0, "Resources collect", 0.01f, true, null),
                    new StatData(0, "Companions used", 0.1f, true, null)
                }
            };

            var battleData = new BattleData
            {
                stats = new[]
                {
                    new StatData(0, "Beast level", 0.1f, true, null),
                    new StatData(0, "Health remaining", 0.01f, true, null),
                    new StatData(0, "Scales destroyed", 0.001f, true, null),
                    new StatData(0, "Cores destroyed", 0.1f, true, null),
                    new StatData(0, "Statuses triggered", 0.15f, true, null),
                    new StatData(0, "Charge spent", 0.001f, true, null),
                    new StatData(0, "Biggest single hit", 0.01f, true, null)
                }
            };

            OnReceivedData(new SceneData(expeditionData, trackingData, battleData));
        }

        /// <summary>
        /// Awaits each view in list order, so a view starts only after the previous Show completes.
        /// Cancellation from SkipAnimation is caught so the cleanup below still runs.
        /// </summary>
        private async void PlayAnimation()
        {
            animationCanceller = new CancellationTokenSource();
            // The source is created before this delay, so a key press during it already counts as
            // a skip.
            await Await.Seconds(0.5f).ConfigureAwait(this);
            try
            {
                foreach (var view in animatedViews)
                {
                    await view.Show(animationCanceller.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            // Nulling the source afterwards makes SkipAnimation a no-op once the sequence has
            // ended.
            animationCanceller.Dispose();
            animationCanceller = null;
            
            // Stops Update once the sequence has finished or been skipped.
            enabled = false;
        }

        private void SkipAnimation()
        {
            if (animationCanceller == null)
            {
                return;
            }

            // Cancelling first stops the awaited Show in PlayAnimation; the Skip calls then jump
            // every view, shown or not, to its end state.
            animationCanceller.Cancel();
            
            foreach (var view in animatedViews)
            {
                view.Skip();
            }
            
            // StatsListView.Skip raises onStatShown for every stat, including ones already
            // counted, so both totals are overwritten with values computed from scratch.
            totalRenown.SetAmount(CalculateTotalRenown());
            actualRenown.SetAmount(CalculateActualRenown(totalRenown.amount).actualRenown);
        }

        /// <summary>
        /// The base reward plus each listed stat's renown from tracking and battle data, computed
        /// on the same base reward. Unlisted stats add nothing.
        /// </summary>
        private int CalculateTotalRenown()
        {
            var trackingData = sceneData.GetData<TrackingData>();
            var battleData = sceneData.GetData<BattleData>();
            return baseRenownReward
                   + trackingData.stats.Where(x => x.showInList).Sum(x => x.CalculateRenown(baseRenownReward))
                   + battleData.stats.Where(x => x.showInList).Sum(x => x.CalculateRenown(baseRenownReward));
        }
        
        /// <summary>
        /// Adds the total to the stored experience and subtracts one level's worth at a time.
        /// Example: stored exp 15000 and total 12000 give 27000, which becomes 7000 at one level
        /// higher.
        /// </summary>
        private (int actualRenown, int level) CalculateActualRenown(int total)
        {
            var actualRenown = GlobalGameData.I.avatarData.renownExp + total;
            var level = GlobalGameData.I.avatarData.renownLevel;
            
            while (actualRenown >= nextLevel.amount)
            {
                actualRenown -= nextLevel.amount;
                level += 1;
            }
            
            return (actualRenown, level);
        }

        /// <summary>
        /// Called by both stat lists as each stat appears; the same renown goes to the displayed
        /// total and to the level bar.
        /// </summary>
        private void OnStatShown(StatData statData)
        {
            var renown = statData.CalculateRenown(baseRenownReward);
            totalRenown.Gain(renown);
            actualRenown.Gain(renown);
        }

        /// <summary>
        /// Every 8 motes become one spark. Example: after the eighth increase the count resets to 0
        /// and the spark count goes up by 1.
        /// </summary>
        private void OnMoteCountIncrease(MoteData moteData)
        {
            moteData.startMoteCount.Gain(1);
            if (moteData.startMoteCount.isAtMax)
            {
                moteData.startMoteCount.SetAmount(0);
                moteData.sparkCount.Gain(1);
            }
        }

        /// <summary>
        /// Handles only one rollover per gain: if the bar reaches its maximum, it adds one level
        /// and removes one maximum's worth.
        /// </summary>
        private void OnActualRenownGain(Resources.ResourceChangeRecord record)
        {
            if (actualRenown.amount >= actualRenown.max)
            {
                level.Gain(1);
                actualRenown.Lose(actualRenown.max);
            }
        }

        /// <summary>
        /// Persists renown only on a beast defeat, recomputing it from the scene data rather than
        /// reading the animated resources. The same scene data goes on to the map scene.
        /// </summary>
        private void OnReturnHomeClicked()
        {
            var battleData = sceneData.GetData<BattleData>();
            if (battleData.endCondition == EndCondition.BeastDefeated)
            {
                (int actualRenown, int level) = CalculateActualRenown(CalculateTotalRenown());
                GlobalGameData.I.avatarData.renownLevel = level;
                GlobalGameData.I.avatarData.renownExp = actualRenown;
            }
            
            SceneTransitioner.I.TransitionToScene(SceneTransitioner.SceneID.MainMap, sceneData);
        }

        /// <summary>
        /// Entry point for the screen: stores the data, sets the title text and panel visibility
        /// for the end condition, queues the views and starts the animation.
        /// </summary>
        public void OnReceivedData(SceneData data)
        {
            sceneData = data;

            var trackingData = sceneData.GetData<TrackingData>();
            var battleData = sceneData.GetData<BattleData>();

            // The title always comes first; condition-specific views follow, then motes, companion
            // and the return-home button.
            animatedViews = new List<IAnimatedView>
            {
                titleFader
            };
            
            // An end condition not listed here gets only the title and the views added after the
            // switch.
            switch (battleData.endCondition)
            {
                case EndCondition.PlayerDied:
                    titleText.text = $"The {trackingData.beastIdentity.displayName} defeated you in battle!";
                    animatedViews.Add(playerDiedTextFader);
                    break;
                case EndCondition.BeastRampaged:
                    titleText.text = $"The {trackingData.beastIdentity.displayName} has rampaged!";
                    animatedViews.Add(beastRampagedTextFader);
                    break;
                case EndCondition.BeastDefeated:
                    titleText.text = $"{trackingData.beastIdentity.displayName} vanquished!";
                    totalRenownView.SetResources(totalRenown, nextLevel, actualRenown);
                    
                    // The tracking list is bound, subscribed and queued only when there are
                    // tracking stats; the battle list is always used on a defeat.
                    if (trackingData.stats.Length > 0)
                    {
                        trackingStats.SetData(trackingData.stats.Where(x => x.showInList));
                        trackingStats.onStatShown += OnStatShown;
                    }
                    battleStats.SetData(battleData.stats.Where(x => x.showInList));
                    battleStats.onStatShown += OnStatShown;
                    
                    // Totals start from the base reward and the stored experience; stats then add
                    // to them as they are shown.
                    level.SetAmount(GlobalGameData.I.avatarData.renownLevel);
                    totalRenown.SetAmount(baseRenownReward);
                    // The Resource is explicitly cast to int here to add the stored experience.
                    actualRenown.SetAmount((int)totalRenown + GlobalGameData.I.avatarData.renownExp);
                    
                    animatedViews.Add(totalRenownView);
                    if (trackingData.stats.Length > 0)
                        animatedViews.Add(trackingStats);
                    animatedViews.Add(battleStats);
                    break;
            }
            
            // Panels are hidden or shown to match the views queued above.
            totalRenownView.gameObject.SetActive(battleData.endCondition == EndCondition.BeastDefeated);
            trackingStats.gameObject.SetActive(battleData.endCondition == EndCondition.BeastDefeated && trackingData.stats.Length > 0);
            battleStats.gameObject.SetActive(battleData.endCondition == EndCondition.BeastDefeated);
            renownMeter.SetActive(battleData.endCondition == EndCondition.BeastDefeated);
            
            playerDiedTextFader.gameObject.SetActive(battleData.endCondition == EndCondition.PlayerDied);
            beastRampagedTextFader.gameObject.SetActive(battleData.endCondition == EndCondition.BeastRampaged);
            
            // Collected motes come from the battle stat with id 3; if no such stat exists, the
            // count is 0.
            var collectedMotesStat = battleData.stats.FirstOrDefault(x => x.id == 3);

            var collectedMotes = new []
            {
                new MoteData
                {
                    addedMoteCount = collectedMotesStat?.amount ?? 0,
                    sparkCount = new Resources.Resource(0, -1, false),
                    startMoteCount = new Resources.Resource(0, 8, false)
                }
            };

            collectedMotesView.SetData(collectedMotes);
            collectedMotesView.onMoteCountIncrease += OnMoteCountIncrease;

            animatedViews.Add(collectedMotesView);
            animatedViews.Add(companionFader);
            animatedViews.Add(returnHomeFader);

            // Started without awaiting; the method returns while the sequence runs.
            PlayAnimation();
        }
    }
}
