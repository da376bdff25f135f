// The host's scenes: each is built as the game's scene would be, with its script on the object its
// code expects and the script's [SerializeField] fields wired by name to the scene's objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each named scene from plain GameObjects. Build clears script and picks a builder by name;
/// each builder creates the objects, adds the scene's script and calls Wire to fill its fields from
/// a name-to-value dictionary. The screen builders start from Ui, which makes the shared Canvas and
/// returns its parts keyed by field name, then add their own entries before wiring. Skeleton takes
/// its data from Art.Part, so all objects of one part share one data asset. Wire walks the script's
/// class chain up to MonoBehaviour and turns a GameObject into the Transform or component a field's
/// type needs.
/// </summary>
public static class Scenes
{
    // The scenes that can be named on the command line, and the ones the scripts load.
    public static readonly string[] Names =
    {
        "Loading", "Main", "FaceOthers", "HairTypeAndColor", "IfFairyControl", "ChangeDress", "ChangeWing", "ChangeShoes",
        "ChangeBag", "ChangeBG", "ChangePose", "ChangeCrown", "ChangeEarrings", "ChangeNecklace", "PonyControl", "Test",
        "AlphaEventSet", "HideBanner", "Princess_3_Fairy", "Princess_4"
    };

    /// <summary>
    /// The children of the princess body, each with its own skeleton. The names are also the keys
    /// Wire matches to the script's fields.
    /// </summary>
    static readonly string[] RigParts = { "face", "hand", "hair", "hairBack", "hairPanel", "dress", "wing", "bag", "bagBelt", "glove" };
    /// <summary>
    /// Each name is both the child's name and the part Art.Part builds data for.
    /// </summary>
    static readonly string[] PonyParts = { "boots_down", "boots_up", "hair_down", "hair_up", "horn", "leg_down", "leg_up", "tail", "wing_down", "wing_up" };

    // The address the Main scene points AdControl at.
    public static string adConfigUrl;

    // The scene's own script, the one its steps call first.
    public static MonoBehaviour script;

    public static void Build(string scene)
    {
        // Cleared first, so an unknown scene does not leave the previous scene's script in place.
        script = null;
        switch (scene)
        {
            case "Loading":
                GameObject loading = new GameObject("Loading");
                SkeletonAnimation animation = Skeleton(loading, "loading");
                // Skeleton gave the loading object no animation, so its one animation is set here
                // and played once.
                animation.loop = false;
                animation.AnimationName = "loading";
                script = loading.AddComponent<Loading>();
                break;
            case "Main":
                MainScene();
                break;
            // Princess_3_Fairy and Princess_4 are built as the wing and shoe screens.
            case "Princess_3_Fairy":
            case "ChangeWing":
                Rig(typeof(ChangeWing));
                break;
            case "Princess_4":
            case "ChangeShoes":
                Rig(typeof(ChangeShoes));
                break;
            case "ChangeDress":
            case "ChangeBag":
            case "ChangeBG":
            case "ChangePose":
            case "HairTypeAndColor":
                // The scene name is also the script's class name, looked up in the Assembly-CSharp
                // assembly.
                Rig(Type.GetType(scene + ", Assembly-CSharp"));
                break;
            case "FaceOthers":
                Face();
                break;
            case "ChangeCrown":
            case "ChangeEarrings":
            case "ChangeNecklace":
                Jewel(Type.GetType(scene + ", Assembly-CSharp"));
                break;
            case "PonyControl":
                Pony();
                break;
            case "Test":
                GameObject face = new GameObject("face");
                Skeleton(face, "face");
                // A value that is not a GameObject, here the face1 atlas asset, is set on the
                // field as it is.
                script = Wire(face.AddComponent<Test>(), new Dictionary<string, object> { { "face1", Resources.Load<SpineAtlasAsset>("Sprites/ReplaceImage/face1_Atlas") } });
                break;
            case "AlphaEventSet":
                // new GameObject adds the listed Image at once, before AlphaEventSet is added.
                script = new GameObject("image", typeof(Image)).AddComponent<AlphaEventSet>();
                break;
            case "IfFairyControl":
                script = new GameObject("fairyChoice").AddComponent<IfFairyControl>();
                break;
            case "HideBanner":
                script = new GameObject("HideBanner").AddComponent<HideBanner>();
                break;
            default:
                // An unknown name logs an error, builds nothing and leaves script null.
                Debug.LogError("No scene named " + scene);
                break;
        }
    }

    // Main: the ad layer, the config, the sound and the store, ahead of every screen.
    static void MainScene()
    {
        // AdManager, UnityAds and VungleAds share one object.
        GameObject ads = new GameObject("AdManager");
        ads.AddComponent<AdManager>();
        ads.AddComponent<UnityAds>();
        ads.AddComponent<VungleAds>();
        // adConfigUrl is read here, so it has to be set before Main is built; otherwise
        // default_url gets null.
        Wire(new GameObject("AdControl").AddComponent<AdControl>(), new Dictionary<string, object> { { "default_url", adConfigUrl } });
        // The AudioSource is added with the object, before AudioManager, which reads it in Awake.
        new GameObject("AudioManager", typeof(AudioSource)).AddComponent<AudioManager>();
        script = new GameObject("MainScript").AddComponent<MainScript>();
        new GameObject("IapManager").AddComponent<IapManager>();
    }

    // The princess: the body with its parts as children, and the screen's UI.
    static void Rig(Type type)
    {
        Dictionary<string, object> things = Ui();
        GameObject body = new GameObject("body");
        Skeleton(body, "body");
        foreach (string part in RigParts)
        {
            // Each part is a child of body and is also entered in things under its name, so script
            // fields such as dress or wing receive it.
            GameObject child = Child(body, part);
            things[part] = child;
            Skeleton(child, part);
        }
        // PrintScreen sits on body next to the screen's script.
        body.AddComponent<PrintScreen>();
        // AddComponent(Type) returns a Component, hence the cast.
        script = Wire((MonoBehaviour)body.AddComponent(type), things);
    }

    // The makeup screen: the face skeleton with the colour wheel and a button prefab per group.
    static void Face()
    {
        Dictionary<string, object> things = Ui();
        // Two button prefabs: framed has a picture child and plain does not.
        GameObject plain = Prefab("btn");
        GameObject framed = Prefab("framedBtn");
        Child(framed, "picture", typeof(Image));
        // The single btnPrefab from Ui is replaced by seven prefabs, one per makeup group in this
        // order.
        things["btnPrefab"] = new[] { plain, framed, framed, framed, plain, framed, plain };
        GameObject face = new GameObject("face");
        Skeleton(face, "face");
        script = Wire(face.AddComponent<FaceOthers>(), things);
    }

    // The crown, earrings or necklace: the jewel's image, its buttons and the diamond prefab.
    static void Jewel(Type type)
    {
        Dictionary<string, object> things = Ui();
        // The diamond prefab gets only an Image, no Button, unlike the prefabs from Prefab below.
        GameObject diamond = Engine.Prefab("diamond");
        diamond.AddComponent<Image>();
        things["diamondPrefab"] = diamond;
        // The jewel script sits on an object with its own Image.
        GameObject jewel = new GameObject("jewel", typeof(Image));
        script = Wire((MonoBehaviour)jewel.AddComponent(type), things);
    }

    // The pony: its ten parts by name, the five type buttons and the next and screenshot buttons.
    static void Pony()
    {
        Dictionary<string, object> things = Ui();
        GameObject pony = new GameObject("pony");
        foreach (string part in PonyParts)
        {
            Skeleton(Child(pony, part), part);
        }
        pony.AddComponent<PrintScreen>();
        PonyControl control = pony.AddComponent<PonyControl>();
        // Ui returns only the canvas's children, so the canvas is found again as content's parent.
        GameObject canvas = ((GameObject)things["content"]).transform.parent.gameObject;
        GameObject types = Child(canvas, "typeBtns");
        for (int i = 0; i < 5; i++)
        {
            // All five type buttons call ChangeBtnType through runtime listeners.
            Child(types, "typeBtn_" + i, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(control.ChangeBtnType);
        }
        things["typeBtns"] = types;
        Child(canvas, "nextBtn", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(control.NextScene);
        GameObject printScreenBtn = Child(canvas, "printScreenBtn", typeof(Image), typeof(Button));
        printScreenBtn.GetComponent<Button>().onClick.AddListener(control.PrintSceen);
        // The screenshot button starts hidden, and PonyControl gets it through its printScreenBtn
        // entry.
        printScreenBtn.SetActive(false);
        things["printScreenBtn"] = printScreenBtn;
        // Wired last, so typeBtns and printScreenBtn are already in things.
        script = Wire(control, things);
    }

    // The canvas every screen shares; each script takes the parts its fields name.
    static Dictionary<string, object> Ui()
    {
        GameObject canvas = new GameObject("Canvas");
        GameObject content = Child(canvas, "content", typeof(HorizontalLayoutGroup));
        content.GetComponent<HorizontalLayoutGroup>().spacing = 77;
        GameObject dialog = Child(canvas, "printScreenDialog", typeof(Image));
        // The screenshot dialog nests frame, then photo, and starts inactive.
        Child(Child(dialog, "frame", typeof(Image)), "photo", typeof(Image));
        dialog.SetActive(false);
        GameObject wheel = Child(canvas, "wheel", typeof(Image));
        for (int i = 0; i < 8; i++)
        {
            // Eight colour spots 45 degrees apart on a circle of radius 200: color_0 sits at (0,
            // 200) and color_2, turned 90 degrees counterclockwise, at (-200, 0).
            Child(wheel, "color_" + i, typeof(Image)).transform.localPosition = Quaternion.Euler(0, 0, i * 45) * new Vector3(0, 200, 0);
        }
        GameObject whiteBtn = Child(canvas, "whiteBtn", typeof(Image), typeof(Button));
        whiteBtn.SetActive(false);
        GameObject btn = Prefab("btn");
        // Every screen gets all of these, but Wire sets only the entries whose names match the
        // script's fields. Objects such as heart and bg are created inside the initializer.
        return new Dictionary<string, object>
        {
            { "content", content }, { "heart", Child(canvas, "heart", typeof(Image)) }, { "bg", Child(canvas, "bg", typeof(Image)) },
            { "bgTemp", Child(canvas, "bgTemp", typeof(Image)) }, { "startVFX", Child(canvas, "startVFX", typeof(ParticleSystem)) },
            { "printScreenDialog", dialog }, { "wheel", wheel }, { "whiteBtn", whiteBtn }, { "btnPrefab", btn },
            { "otherEarring", Child(canvas, "otherEarring", typeof(Image)) }
        };
    }

    static GameObject Prefab(string name)
    {
        // A button prefab: the Engine.Prefab object with an Image and a Button.
        GameObject prefab = Engine.Prefab(name);
        prefab.AddComponent<Image>();
        prefab.AddComponent<Button>();
        return prefab;
    }

    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name);
        // false keeps the child's local position, rotation and scale rather than its world
        // placement.
        child.transform.SetParent(parent.transform, false);
        foreach (Type type in components)
        {
            child.AddComponent(type);
        }
        return child;
    }

    // A skeleton on the object; a hair part gets its data from the script that loads the saved style.
    static SkeletonAnimation Skeleton(GameObject go, string part)
    {
        SkeletonAnimation animation = go.AddComponent<SkeletonAnimation>();
        // Because Art.Part caches, every skeleton of one part shares one data asset, and the hair
        // parts start on style 0.
        animation.skeletonDataAsset = Art.Part(part);
        animation.loop = true;
        // Every part except loading starts looping on 0_idle.
        animation.AnimationName = part == "loading" ? null : "0_idle";
        return animation;
    }

    // Sets each [SerializeField] (or public) field named in things, as the scene file would.
    public static T Wire<T>(T component, Dictionary<string, object> things) where T : Component
    {
        // Walks from the script's own class up to, but not including, MonoBehaviour, since
        // DeclaredOnly lists only each class's own fields.
        for (Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Private fields count only with [SerializeField]; fields without an entry keep
                // their value.
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && things.TryGetValue(f.Name, out object value))
                {
                    // A GameObject given for a field of another type becomes its Transform when
                    // the field wants a Transform or RectTransform. Otherwise it becomes its first
                    // component of the field's type, or null if it has none; so content in a
                    // HorizontalLayoutGroup field gives its layout group.
                    if (value is GameObject go && !f.FieldType.IsInstanceOfType(go))
                    {
                        value = typeof(Transform).IsAssignableFrom(f.FieldType) ? go.transform
                            : (object)Array.Find(go.GetComponents<Component>(), c => f.FieldType.IsInstanceOfType(c));
                    }
                    // Other values, such as the btnPrefab array, are set as they are, so the
                    // field's type must accept them.
                    f.SetValue(component, value);
                }
            }
        }
        return component;
    }
}
