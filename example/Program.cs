/*
 * Runs the scoring screen once as a console program. It builds the scene, holds a key for the
 * first frame, and plays frames until the controller is disabled. It then prints what is visible,
 * clicks the return-home button, and prints the avatar's renown and the loaded scene.
 */
using System;
using BeastBreaker.Data;
using BeastBreaker.Scoring;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BeastBreaker.Example
{
    public static class Program
    {
        public static void Main()
        {
            var controller = ScoringScene.Build();
            // RunFrame clears this after the first frame's Update, which is the same frame that
            // runs every Awake.
            Input.anyKeyDown = true;
            ScoringScene.PlayUntilDone(controller);

            foreach (var text in ScoringScene.ShownTexts())
                Console.WriteLine(text);
            Console.WriteLine($"RenownMeter fill: {ScoringScene.Fill("RenownMeter")}");
            Console.WriteLine($"MoteFill fill: {ScoringScene.Fill("MoteFill")}");
            Console.WriteLine($"Shown: {string.Join(", ", ScoringScene.ShownViews())}");

            UnityEngine.Object.FindObjectsOfType<Button>()[0].onClick.Invoke();
            EngineLoop.RunFrame();
            var avatarData = GlobalGameData.I.avatarData;
            Console.WriteLine($"After Return Home: renownLevel {avatarData.renownLevel}, renownExp {avatarData.renownExp}, scene {SceneManager.GetActiveScene().name}");
        }
    }
}
