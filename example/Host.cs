// Unity's part, as the host program: starts the game as Unity does (Loading, then Main), builds
// the scenes, hands out the art, and turns the user's steps into clicks, wheel turns, calls and time.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Host
{
    static AdServer adServer;

    // The ad-config stand-in the Main scene points AdControl at (port from AD_SERVER_PORT, else any free one).
    public static AdServer AdServer
    {
        get
        {
            if (adServer == null)
            {
                string port = Environment.GetEnvironmentVariable("AD_SERVER_PORT");
                adServer = new AdServer(Application.identifier, string.IsNullOrEmpty(port) ? 0 : int.Parse(port));
                adServer.Start();
            }
            return adServer;
        }
    }

    // Starts the game afresh: the Loading scene plays its animation until it opens Main.
    public static void Start()
    {
        Engine.Reset();
        Resources.loader = Art.Load;
        Engine.buildScene = Scenes.Build;
        Scenes.adConfigUrl = "http://127.0.0.1:" + AdServer.Port + AdServer.ConfigPath;
        Iap.IapNative.Register(typeof(IapManager).Assembly);
        SceneManager.LoadScene("Loading");
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != "Main"; i++)
        {
            Engine.Frame();
        }
        Engine.Frame();
    }

    // Opens a scene as the scripts do, and runs its first frames (Start, then the new buttons' Start).
    public static void Open(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Run(3 * Time.deltaTime);
    }

    // Runs one step; gives what was wrong with it, or null.
    public static string Step(string step)
    {
        if (Scenes.Names.Contains(step))
        {
            Open(step);
            return null;
        }
        if (float.TryParse(step.TrimEnd('s'), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            Engine.Run(seconds);
            return null;
        }
        string[] parts = step.Split(new[] { '=' }, 2);
        if (parts[0] == "wheel" && parts.Length == 2)
        {
            return TurnWheel(float.Parse(parts[1], CultureInfo.InvariantCulture));
        }
        GameObject target = GameObject.Find(step);
        if (target != null && target.GetComponent<UnityEngine.UI.Graphic>() != null)
        {
            EventSystem.Click(target);
            Engine.Run(3 * Time.deltaTime);
            return null;
        }
        return Call(parts[0], parts.Length == 2 ? parts[1] : null);
    }

    // A public method of the scene's script or of any component in the scene ("Type.Method" names
    // the component, or a static method of that type); its argument after '='.
    static string Call(string name, string argument)
    {
        string typeName = name.Contains('.') ? name.Substring(0, name.LastIndexOf('.')) : null;
        string methodName = name.Substring(name.LastIndexOf('.') + 1);
        var targets = new[] { Scenes.script }.Concat(SceneManager.GetActiveScene().GetRootGameObjects()
            .SelectMany(go => go.GetComponentsInChildren<MonoBehaviour>(true)));
        foreach (MonoBehaviour target in targets)
        {
            if (target == null || typeName != null && target.GetType().Name != typeName)
            {
                continue;
            }
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (argument == null ? 0 : 1));
            if (method != null)
            {
                object[] args = argument == null ? null
                    : new[] { Convert.ChangeType(argument, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                object result = method.Invoke(method.IsStatic ? null : target, args);
                if (method.ReturnType != typeof(void))
                {
                    Debug.Log(target.GetType().Name + "." + methodName + " returned " + result);
                }
                Engine.Run(3 * Time.deltaTime);
                return null;
            }
        }
        return "no button or method named " + name;
    }

    // Turns the colour wheel to the angle as a finger does: press, drag round its centre, release.
    static string TurnWheel(float angle)
    {
        GameObject wheel = GameObject.Find("wheel");
        MonoBehaviour owner = Scenes.script;
        if (wheel == null || owner == null || owner.GetType().GetMethod("OnDrag") == null)
        {
            return "no colour wheel in this scene";
        }
        Vector3 centre = Camera.main.WorldToScreenPoint(wheel.transform.position);
        float delta = ((angle - wheel.transform.eulerAngles.z) % 360 + 540) % 360 - 180;
        int moves = (int)Math.Ceiling(Math.Abs(delta) / 30);
        for (int i = 0; i <= moves; i++)
        {
            double a = (90 + (moves == 0 ? 0 : delta * i / moves)) * Math.PI / 180;
            Input.mousePosition = centre + new Vector3((float)Math.Cos(a), (float)Math.Sin(a)) * 200;
            owner.GetType().GetMethod(i == 0 ? "OnPointDown" : "OnDrag").Invoke(owner, null);
        }
        owner.GetType().GetMethod("OnPointUp").Invoke(owner, null);
        Engine.Run(0.6f);
        return null;
    }
}
