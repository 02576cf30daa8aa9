/*
 * Assembles the scoring screen's object hierarchy under a Canvas object and fills each component's
 * fields by reflection. It also offers helpers that drive frames and read back what is visible.
 * Nothing here calls Awake; the next EngineLoop.RunFrame does, so every field is set before any
 * Awake runs. Each list is a PrefabPool holding one inactive template child, which the pool
 * clones. The readers see only objects active in the hierarchy, so templates and deactivated items
 * never appear in their results.
 */
using System.Linq;
using System.Reflection;
using BeastBreaker.Resources;
using BeastBreaker.Scoring;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BeastBreaker.Example
{
    // The scoring scene as Unity would load it: its objects, with their serialized fields wired by name.
    public static class ScoringScene
    {
        public static ScoringScreenViewController Build()
        {
            SceneManager.LoadScene("Scoring");
            // LoadScene only records the name. This frame's FinishLoading destroys whatever
            // existed and makes Scoring active, so objects must be created after it or they would
            // be wiped.
            EngineLoop.RunFrame();
            var canvas = new GameObject("Canvas").transform;
            var controller = Add<ScoringScreenViewController>("ScoringScreen", canvas);

            var title = Fader("Title", canvas);
            var renownMeter = Fader("RenownMeter", canvas);
            var totalRenownView = Add<TotalRenownView>("Renown", canvas);
            var totalRenown = Label("TotalRenown", totalRenownView.transform);
            var nextLevel = Label("NextLevel", totalRenownView.transform);
            // RenownMeter carries a fader, an Image and a ResourceBarView whose fill is that
            // Image, so Fill("RenownMeter") reads the bar. The same fader is also the third entry
            // in the total renown view's faders, and the controller gets the whole GameObject.
            Wire(totalRenownView,
                ("faders", new[] { totalRenown.gameObject.AddComponent<CanvasGroupFader>(), nextLevel.gameObject.AddComponent<CanvasGroupFader>(), renownMeter }),
                ("totalRenownView", totalRenown),
                ("nextLevelView", nextLevel),
                ("renownBarView", Wire(renownMeter.gameObject.AddComponent<ResourceBarView>(), ("fill", renownMeter.gameObject.AddComponent<Image>()))));

            var collectedMotesView = Add<CollectedMotesView>("CollectedMotes", canvas);
            // The ping pool is created inside the MoteView template. When a MoteView is cloned,
            // Instantiate points serialized references at the clone's own ping pool, so each
            // spawned MoteView gets a pool of its own.
            var moteView = Template<MoteView>("MoteView", collectedMotesView.transform);
            var ping = Template<PingView>("Ping", moteView.transform);
            Wire(ping, ("parentPool", ping.transform.parent.GetComponent<PrefabPool>()));
            Wire(moteView,
                ("fader", moteView.gameObject.AddComponent<CanvasGroupFader>()),
                ("sparkCount", Label("SparkCount", moteView.transform)),
                ("moteCountFill", Add<Image>("MoteFill", moteView.transform)),
                ("pingsPool", ping.transform.parent.GetComponent<PrefabPool>()));
            Wire(collectedMotesView,
                ("moteViewPool", moteView.transform.parent.GetComponent<PrefabPool>()),
                ("fader", collectedMotesView.gameObject.AddComponent<CanvasGroupFader>()));

            var returnHome = Fader("ReturnHome", canvas);
            Wire(controller,
                ("titleText", title.gameObject.AddComponent<TMP_Text>()),
                ("titleFader", title),
                ("playerDiedTextFader", Fader("PlayerDiedText", canvas)),
                ("beastRampagedTextFader", Fader("BeastRampagedText", canvas)),
                ("totalRenownView", totalRenownView),
                ("renownMeter", renownMeter.gameObject),
                ("trackingStats", StatsList("TrackingStats", canvas)),
                ("battleStats", StatsList("BattleStats", canvas)),
                ("collectedMotesView", collectedMotesView),
                ("companionFader", Fader("Companion", canvas)),
                ("returnHomeButton", returnHome.gameObject.AddComponent<Button>()),
                ("returnHomeFader", returnHome));
            return controller;
        }

        public static void PlayUntilDone(ScoringScreenViewController controller)
        {
            // Stops at the first check where controller.enabled is false. The cap of 100000
            // frames, about 1667 seconds at 1/60 s per frame, ends a run that never finishes.
            for (var frame = 0; frame < 100000 && controller.enabled; frame++)
                EngineLoop.RunFrame();
        }

        /// <summary>
        /// One "name: text" entry per active TMP_Text, in the order the objects were created, for
        /// example "TotalRenown: 13375".
        /// </summary>
        public static string[] ShownTexts() => Object.FindObjectsOfType<TMP_Text>().Select(x => $"{x.gameObject.name}: {x.text}").ToArray();

        /// <summary>
        /// An object counts as shown once its CanvasGroup alpha has reached 1, so a view still
        /// fading in is left out.
        /// </summary>
        public static string[] ShownViews() =>
            Object.FindObjectsOfType<CanvasGroup>().Where(x => x.alpha >= 1f).Select(x => x.gameObject.name).ToArray();

        /// <summary>
        /// Throws InvalidOperationException when no active Image has that object name.
        /// </summary>
        public static float Fill(string name) => Object.FindObjectsOfType<Image>().First(x => x.gameObject.name == name).fillAmount;

        /// <summary>
        /// The title and separator are named after the list, for example TrackingStatsTitle, which
        /// is the name ShownViews reports.
        /// </summary>
        private static StatsListView StatsList(string name, Transform parent)
        {
            var list = Add<StatsListView>(name, parent);
            var statView = Template<StatView>("StatView", list.transform);
            Wire(statView,
                ("fader", statView.gameObject.AddComponent<CanvasGroupFader>()),
                ("nameText", Add<TMP_Text>("StatName", statView.transform)),
                ("renownText", Add<TMP_Text>("StatRenown", statView.transform)));
            return Wire(list,
                ("statViewPool", statView.transform.parent.GetComponent<PrefabPool>()),
                ("titleFader", Fader(name + "Title", list.transform)),
                ("separator", Add<Image>(name + "Separator", list.transform)));
        }

        private static T Template<T>(string name, Transform parent) where T : Component
        {
            var pool = Add<PrefabPool>(name + "Pool", parent);
            var template = Add<T>(name, pool.transform);
            // Deactivated so the template never runs Awake or Update and the readers skip it.
            // Instantiate copies the inactive state, and PrefabPool.Spawn activates each clone.
            template.gameObject.SetActive(false);
            Wire(pool, ("template", template.gameObject));
            return template;
        }

        private static ResourceLabelView Label(string name, Transform parent)
        {
            var label = Add<ResourceLabelView>(name, parent);
            // The TMP_Text sits on the label's own object, so ShownTexts reports the label under
            // that object's name.
            return Wire(label, ("label", label.gameObject.AddComponent<TMP_Text>()));
        }

        private static CanvasGroupFader Fader(string name, Transform parent) => Add<CanvasGroupFader>(name, parent);

        private static T Add<T>(string name, Transform parent) where T : Component
        {
            var gameObject = new GameObject(name);
            gameObject.transform.parent = parent;
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Looks each name up on the static type T, public or not; private fields of a base class
        /// are not found. When a name is not found, GetField gives null and SetValue throws
        /// NullReferenceException. Returns target so calls can be nested.
        /// </summary>
        private static T Wire<T>(T target, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields)
                typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
            return target;
        }
    }
}
