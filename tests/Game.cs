using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time, each from a fresh start.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    // Starts the game as the example does (Loading, then Main) and opens the scene.
    public static void Open(string scene)
    {
        Host.Start();
        Host.Open(scene);
    }

    public static void Step(params string[] steps)
    {
        foreach (string step in steps)
        {
            // Host.Step returns null when the step worked and a message when it did not, so a
            // mistyped step fails the test here.
            Assert.Null(Host.Step(step));
        }
    }

    public static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    // The active objects whose name starts with the prefix, in scene order.
    public static GameObject[] Named(string prefix)
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so hidden
        // buttons are never matched.
        return SceneManager.GetActiveScene().GetRootGameObjects()
            .SelectMany(root => root.GetComponentsInChildren<Transform>())
            .Select(t => t.gameObject).Where(go => go.name.StartsWith(prefix)).ToArray();
    }
}
