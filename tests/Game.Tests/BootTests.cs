/*
 * Boots the game from emptyScene: the build list and scene hooks make emptyScene switch to
 * LoadGame on its first frame, and LoadGame is filled by Program.FillLoadGame. Five more frames
 * let LoadGame choose the next scene. Without a saved isTutorial it loads tutorial, with a
 * localised tip and the bar at 0.9. With isTutorial saved as "false" it loads Garage.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        private static AdviceOfLoading Boot()
        {
            EngineHost.BuildScenes.AddRange(new[] { "emptyScene", "LoadGame" });
            EngineHost.SceneHooks["emptyScene"] = () => new GameObject("emptyScene").AddComponent<emptyScene>();
            EngineHost.SceneHooks["LoadGame"] = Program.FillLoadGame;
            EngineHost.LoadScene("emptyScene");
            EngineHost.RunFrames(1);
            Assert.Equal("LoadGame", SceneManager.GetActiveScene().name);
            AdviceOfLoading advice = Object.FindObjectOfType<AdviceOfLoading>();
            EngineHost.RunFrames(5);
            return advice;
        }

        [Fact]
        public void FirstRunLoadsTheTutorialWithALocalisedTipAndAFullBar()
        {
            AdviceOfLoading advice = Boot();
            Assert.Equal("tutorial", SceneManager.GetActiveScene().name);
            Assert.Equal(0.9f, advice.progressBar.fillAmount);
            Assert.False(string.IsNullOrEmpty(advice.tx_advice.text));
            // The tip is expected to be translated text, so the raw key adviceLoading must not
            // appear in it.
            Assert.DoesNotContain("adviceLoading", advice.tx_advice.text);
        }

        [Fact]
        public void AfterTheTutorialTheGarageLoads()
        {
            PlayerPrefs.SetString("isTutorial", "false");
            Boot();
            Assert.Equal("Garage", SceneManager.GetActiveScene().name);
        }
    }
}
