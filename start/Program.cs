// The start: plays the Unity player's part and no more. It sets the engine up, puts the first scene's
// start object (emptyScene) in the boot scene, fills "LoadGame" with what LoadGarage needs
// (Localisation, AdviceOfLoading with its progress bar), runs frames until the loading chain
// settles, and prints the log and the scene reached (tutorial on a first run, then Garage).
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        EngineHost.Reset();
        EngineHost.BuildScenes.AddRange(new[] { "emptyScene", "LoadGame", "scene_1", "Garage", "tutorial" });
        EngineHost.SceneHooks["emptyScene"] = () => new GameObject("emptyScene").AddComponent<emptyScene>();
        EngineHost.SceneHooks["LoadGame"] = FillLoadGame;
        EngineHost.LoadScene("emptyScene");
        EngineHost.RunFrames(300, 1f / 30f);
        foreach (string line in EngineHost.Log)
            Console.WriteLine(line);
        Console.WriteLine("Scene reached: " + SceneManager.GetActiveScene().name);
        return 0;
    }

    /// <summary>What the LoadGame scene holds: the texts, the loading screen and LoadGarage.</summary>
    public static void FillLoadGame()
    {
        new GameObject("Localisation").AddComponent<Localisation>();
        GameObject screen = new GameObject("AdviceOfLoading");
        screen.SetActive(false);
        AdviceOfLoading advice = screen.AddComponent<AdviceOfLoading>();
        advice.tx_advice = new GameObject("Advice").AddComponent<Text>();
        advice.img = new GameObject("Car").AddComponent<Image>();
        advice.progressBar = new GameObject("ProgressBar").AddComponent<Image>();
        advice.cars = new[] { new Sprite(), new Sprite() };
        advice.speedLoading = 0.5f;
        screen.SetActive(true);
        new GameObject("LoadGarage").AddComponent<LoadGarage>();
    }
}
