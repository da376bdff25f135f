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
            // Built and started on first read; later reads return the same server. An unset or
            // empty AD_SERVER_PORT gives port 0, and a non-numeric one makes int.Parse throw.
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
        // The loader, scene builder and ad URL are set before Loading is opened, so building that
        // first scene already uses them.
        Engine.Reset();
        Resources.loader = Art.Load;
        Engine.buildScene = Scenes.Build;
        Scenes.adConfigUrl = "http://127.0.0.1:" + AdServer.Port + AdServer.ConfigPath;
        Iap.IapNative.Register(typeof(IapManager).Assembly);
        SceneManager.LoadScene("Loading");
        // At most 600 frames. If Main never opens, the loop just ends and Start returns without an
        // error.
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
        // Checked in this order: scene name, seconds, wheel=, key=, a clickable object, then a
        // method call. A step that matches an earlier form never reaches a later one.
        if (Scenes.Names.Contains(step))
        {
            Open(step);
            return null;
        }
        // "1.5s" and "1.5" both run 1.5 seconds, because TrimEnd drops every trailing 's'.
        if (float.TryParse(step.TrimEnd('s'), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            Engine.Run(seconds);
            return null;
        }
        // Split at the first '=' only, so "a=b=c" passes "b=c" as the argument.
        string[] parts = step.Split(new[] { '=' }, 2);
        if (parts[0] == "wheel" && parts.Length == 2)
        {
            return float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float angle)
                ? TurnWheel(angle) : "not an angle: " + parts[1];
        }
        if (parts[0] == "key" && parts.Length == 2 && Enum.TryParse(parts[1], out KeyCode key))
        {
            Input.PressKey(key);
            Engine.Run(3 * Time.deltaTime);
            return null;
        }
        // Looks up the whole step, including any '=' part. An object without a Graphic is not
        // clicked and falls through to Call.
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
    // the component, or a static method of that type, a component or not); its arguments after '=',
    // comma-separated.
    static string Call(string name, string argument)
    {
        // "Foo.Bar" gives type "Foo" and method "Bar". "Bar" alone has no type and searches every
        // target.
        string typeName = name.Contains('.') ? name.Substring(0, name.LastIndexOf('.')) : null;
        string methodName = name.Substring(name.LastIndexOf('.') + 1);
        // "Bar=" gives one empty value, so it matches a one-parameter method; with no '=' it
        // matches a method with no parameters.
        string[] values = argument == null ? new string[0] : argument.Split(',');
        Type plainType = typeName == null ? null
            : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
        // Searched in order: the scene script, then every component including inactive ones, then
        // the named type for static methods. The first match wins.
        var targets = new object[] { Scenes.script }.Concat(SceneManager.GetActiveScene().GetRootGameObjects()
            .SelectMany(go => go.GetComponentsInChildren<MonoBehaviour>(true))).Append(plainType);
        foreach (object target in targets)
        {
            Type type = target as Type ?? target?.GetType();
            if (target == null || target is MonoBehaviour behaviour && behaviour == null || typeName != null && type.Name != typeName)
            {
                continue;
            }
            // Matched on name and parameter count only. Among overloads with equal counts, the
            // first one reflection lists is used.
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | (target is Type ? 0 : BindingFlags.Instance))
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == values.Length);
            if (method != null)
            {
                object[] args;
                try
                {
                    // Invariant culture, so "0.5" reads the same on every machine. Only
                    // FormatException becomes a message; other conversion errors propagate.
                    args = method.GetParameters()
                        .Select((p, i) => Convert.ChangeType(values[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                }
                catch (FormatException e)
                {
                    return name + "=" + argument + ": " + e.Message;
                }
                object result = method.Invoke(method.IsStatic ? null : target, args);
                if (method.ReturnType != typeof(void))
                {
                    Debug.Log(type.Name + "." + methodName + " returned " + result);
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
        centre.z = 0; // a finger's screen point has no depth, as Input.mousePosition
        // Wraps the turn into [-180, 180). A wheel at 350 with target 10 gives (-340 + 540) % 360
        // - 180 = 20, the short way round.
        float delta = ((angle - wheel.transform.eulerAngles.z) % 360 + 540) % 360 - 180;
        // At most 30 degrees per move: 20 gives 1 move, 95 gives 4, and 0 gives only press and
        // release.
        int moves = (int)Math.Ceiling(Math.Abs(delta) / 30);
        for (int i = 0; i <= moves; i++)
        {
            // The finger starts straight above the centre (90 degrees) and ends delta degrees
            // round from there.
            double a = (90 + (moves == 0 ? 0 : delta * i / moves)) * Math.PI / 180;
            Input.mousePosition = centre + new Vector3((float)Math.Cos(a), (float)Math.Sin(a)) * 200;
            owner.GetType().GetMethod(i == 0 ? "OnPointDown" : "OnDrag").Invoke(owner, null);
        }
        owner.GetType().GetMethod("OnPointUp").Invoke(owner, null);
        Engine.Run(0.6f);
        return null;
    }
}
