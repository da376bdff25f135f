// The start: dotnet run --project example -- <scene> [step ...] [<scene> [step ...]] ...
// After the start and after each step it prints what changed in the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the host and prints what changed in the scene after the start and after each step. Snapshot
/// flattens the active scene into a dictionary. Each object path holds its component list, and keys
/// of the form path|property hold its state, next to scene|loaded and one PlayerPrefs|key entry per
/// pref. Print takes a new snapshot and compares it with the previous one. It reports created and
/// destroyed objects grouped by their path with digits masked, then changed properties, then
/// deleted prefs. It returns the new snapshot, which becomes the baseline for the next call.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Taken before Host.Start, so the first print lists everything the start creates.
        Dictionary<string, string> before = Snapshot();
        Console.WriteLine("== start");
        Host.Start();
        before = Print(before);
        foreach (string step in args)
        {
            Console.WriteLine("== " + step);
            // A step that fails returns an error text, which is printed; the run carries on with
            // the next step.
            string error = Host.Step(step);
            if (error != null)
            {
                Console.WriteLine("   " + error);
            }
            before = Print(before);
        }
        // The exit code is 0 even when steps reported errors.
        Host.AdServer.Stop();
        return 0;
    }

    static Dictionary<string, string> Print(Dictionary<string, string> before)
    {
        Dictionary<string, string> after = Snapshot();
        // After a scene change every old object is forgotten and only prefs are kept, so the whole
        // new scene prints as created and nothing as destroyed. Blanking scene|loaded makes the
        // new scene name print as a change from empty.
        if (before["scene|loaded"] != after["scene|loaded"])
        {
            before = before.Where(p => p.Key.StartsWith("PlayerPrefs|")).ToDictionary(p => p.Key, p => p.Value);
            before["scene|loaded"] = "";
        }
        var lines = new List<(string key, string value)>();
        // Keys without | are object paths; keys with | are properties.
        var created = after.Keys.Where(k => !k.Contains('|') && !before.ContainsKey(k)).ToList();
        var destroyed = before.Keys.Where(k => !k.Contains('|') && !after.ContainsKey(k)).ToList();
        foreach (var group in Group(created, after))
        {
            // A group of more than one shows its count; for example, color_0 to color_7 under the
            // wheel, all with [Image], print once as color_* ×8.
            lines.Add(("+ " + group.Key, group.Count() > 1 ? "×" + group.Count() : ""));
        }
        foreach (var group in Group(destroyed, before))
        {
            lines.Add(("- " + group.Key, group.Count() > 1 ? "×" + group.Count() : ""));
        }
        foreach (var pair in after)
        {
            string owner = pair.Key.Split('|')[0];
            // A created object's properties are listed only when its group has at most 8 members;
            // objects that already existed always qualify.
            bool small = !created.Contains(owner) || Group(created, after).First(g => g.Contains(owner)).Count() <= 8;
            // For a created object, values every new object has are hidden, and so are slots that
            // are empty or show the attachment named after the slot.
            bool plain = created.Contains(owner) && Plain(pair.Key.Substring(pair.Key.IndexOf('|') + 1), pair.Value);
            // A property prints when it is new or its value changed. TryGetValue leaves old null
            // for a new key, which leaves out the "old ->" part.
            if (pair.Key.Contains('|') && small && !plain && (!before.TryGetValue(pair.Key, out string old) || old != pair.Value))
            {
                lines.Add((pair.Key.Replace("|", " "), (old == null ? "" : old + " -> ") + pair.Value));
            }
        }
        // Only prefs are reported as deleted; the properties of a destroyed object are covered by
        // that object's - line.
        foreach (var pair in before.Where(p => p.Key.StartsWith("PlayerPrefs|") && !after.ContainsKey(p.Key)))
        {
            lines.Add((pair.Key.Replace("|", " "), "deleted"));
        }
        // Lines that differ only in a number and say the same are shown once, with their count.
        foreach (var group in lines.GroupBy(l => (Regex.Replace(l.key, @"\d+", "*"), l.value)))
        {
            // With digit runs masked, three or more lines with the same key and value merge, so
            // x1, x2 and x3 all equal to 1 print as x*: 1 (×3). Two alike still print separately.
            // Item1 is the masked key.
            Console.WriteLine(group.Count() >= 3 ? "   " + group.Key.Item1 + ": " + group.Key.value + " (×" + group.Count() + ")"
                : string.Join("\n", group.Select(l => "   " + l.key + ": " + l.value)));
        }
        return after;
    }

    // What a new object has unless something set it, not worth a line.
    static readonly string[] Defaults = { "active=True", "position=(0, 0, 0)", "scale=(1, 1, 1)", "rotation=0", "size=(100, 100)",
        "color=RGBA(1, 1, 1, 1)", "played=", "sprite=none", "skin=default", "animation=0_idle", "playing=False",
        "alphaHitTestMinimumThreshold=0" };

    static bool Plain(string property, string value)
    {
        // The pair must match a Defaults entry exactly; a slot is plain when empty or when it
        // shows its own name, as slot hair showing hair does.
        return Defaults.Contains(property + "=" + value) || property.StartsWith("slot ") && (value == "empty" || value == property.Substring(5));
    }

    // Objects alike but for a number in their path, with the same components.
    static IEnumerable<IGrouping<string, string>> Group(List<string> paths, Dictionary<string, string> state)
    {
        // Objects group only when their masked paths and their component lists are both equal.
        return paths.GroupBy(p => Regex.Replace(p, @"\d+", "*") + " " + state[p]);
    }

    static Dictionary<string, string> Snapshot()
    {
        var state = new Dictionary<string, string> { { "scene|loaded", SceneManager.GetActiveScene().name } };
        foreach (var pair in PlayerPrefs.All())
        {
            // Pref values are compared as text, so a change of type that keeps the same text shows
            // no change.
            state["PlayerPrefs|" + pair.Key] = pair.Value.ToString();
        }
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            Walk(root.transform, root.name, state);
        }
        return state;
    }

    static void Walk(Transform t, string path, Dictionary<string, string> state)
    {
        // Skip(1) leaves out the first component, which in Unity is the Transform.
        state[path] = "[" + string.Join(", ", t.gameObject.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name)) + "]";
        state[path + "|active"] = t.gameObject.activeSelf.ToString();
        state[path + "|position"] = t.localPosition.ToString();
        state[path + "|scale"] = t.localScale.ToString();
        // Only the z angle is kept, with at most two decimals, so 90 prints as 90 and 45.5 as
        // 45.5.
        state[path + "|rotation"] = t.localEulerAngles.z.ToString("0.##");
        // The cast needs every object in the scene to have a RectTransform; a plain Transform
        // throws an InvalidCastException.
        state[path + "|size"] = ((RectTransform)t).sizeDelta.ToString();
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            switch (c)
            {
                case Image image:
                    // A sprite with an empty name prints "unnamed" and its rect size instead.
                    state[path + "|sprite"] = image.sprite == null ? "none" : image.sprite.name == "" ? "unnamed " + image.sprite.rect.size : image.sprite.name;
                    state[path + "|color"] = image.color.ToString();
                    state[path + "|alphaHitTestMinimumThreshold"] = image.alphaHitTestMinimumThreshold.ToString("0.##");
                    break;
                case HorizontalLayoutGroup layout:
                    state[path + "|spacing"] = layout.spacing.ToString("0.##");
                    break;
                case ParticleSystem particles:
                    state[path + "|playing"] = particles.isPlaying.ToString();
                    break;
                case AudioSource audio:
                    // The names of the clips this source has played, comma-separated.
                    state[path + "|played"] = string.Join(",", audio.played.Select(clip => clip.name));
                    break;
                case SkeletonAnimation animation:
                    Skeleton(path, animation, state);
                    break;
            }
        }
        // Siblings of one name (the diamonds on a jewel) are told apart: name, name#1, name#2, ...
        var seen = new Dictionary<string, int>();
        for (int i = 0; i < t.childCount; i++)
        {
            string name = t.GetChild(i).name;
            // The first child of a name keeps the plain path and later ones get #1, #2 and so on,
            // so children a, b, a become a, b, a#1.
            seen[name] = seen.TryGetValue(name, out int count) ? count + 1 : 0;
            Walk(t.GetChild(i), path + "/" + name + (seen[name] == 0 ? "" : "#" + seen[name]), state);
        }
    }

    static void Skeleton(string path, SkeletonAnimation animation, Dictionary<string, string> state)
    {
        Spine.Skeleton skeleton = animation.skeleton;
        // An object with no built skeleton gets skeleton=none and no skin, animation or slot
        // lines.
        state[path + "|skeleton"] = skeleton == null ? "none" : animation.skeletonDataAsset.name;
        if (skeleton == null)
        {
            return;
        }
        // A null skin is reported as default, which matches a Defaults entry, so new objects do
        // not list it.
        state[path + "|skin"] = skeleton.Skin == null ? "default" : skeleton.Skin.Name;
        // Only the animation on track 0 is reported.
        Spine.TrackEntry entry = animation.AnimationState.GetCurrent(0);
        state[path + "|animation"] = entry == null ? "none" : entry.Animation.Name;
        for (int i = 0; i < skeleton.Slots.Count; i++)
        {
            Spine.Slot slot = skeleton.Slots.Items[i];
            var color = new Color(slot.r, slot.g, slot.b, slot.a);
            // An attachment mapped onto an atlas region (a face swap) names the region it shows.
            Spine.AtlasRegion region = (slot.Attachment as Spine.RegionAttachment)?.Region;
            // The attachment name, then the atlas region if there is one, then the slot colour
            // only when its text differs from white's; so a tinted empty slot prints empty
            // followed by its colour.
            state[path + "|slot " + slot.Data.Name] = (slot.Attachment == null ? "empty" : slot.Attachment.Name)
                + (region == null ? "" : " on region " + region.name + " " + region.width + "x" + region.height)
                + (color.ToString() == Color.white.ToString() ? "" : " " + color);
        }
    }
}
