using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The start: does the engine's part. It builds the scene, then reads one line at a time from standard input
// and delivers it to the scene's controls (Controls), running frames between lines at the game's frame rate.
public static class Program
{
    public static void Main()
    {
        GameServer.Start();
        // Any scene load rebuilds this one scene; the index is ignored.
        Host.SceneLoader = index => Scene.Build();
        Scene.Build();
        // One second lets the freshly built scene start before the first line is read.
        Host.Run(1f);
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // The echo comes first, so an error prints right under its line.
            Console.WriteLine("> " + line);
            string error = Execute(line);
            if (error != null)
            {
                Console.WriteLine(error);
            }
            // A tenth of a second runs between lines so the scene can react.
            Host.Run(0.1f);
        }
        Host.ApplicationQuit();
        Host.Frame();
    }

    // Runs one input line; returns why it could not be delivered, or null.
    public static string Execute(string line)
    {
        // At most three words are split off, so the third keeps its spaces and type can enter
        // multi-word text. The line must hold a non-space character, or words[0] does not exist.
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "look":
                Look();
                return null;
            case "wait":
                float seconds;
                // Parsed with the invariant culture, so "0.5" reads the same on any machine.
                if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    return "wait needs a number of seconds";
                }
                Host.Run(seconds);
                return null;
            case "type":
                if (words.Length < 2)
                {
                    return "type needs an object path and a text";
                }
                // With no text, the field is cleared.
                return Type(words[1], words.Length > 2 ? words[2] : "");
        }
        if (words.Length < 2)
        {
            return "a line is: <control path> <event>, type <input field path> <text>, wait <seconds> or look";
        }
        return Press(words[0], words[1], words.Length > 2 ? words[2] : null);
    }

    // A path of object names from a root; "Name#n" is the n-th (from 0) of the children of that name.
    public static GameObject Find(string path)
    {
        Transform found = null;
        foreach (string part in path.Split('/'))
        {
            string[] name = part.Split('#');
            int n = 0;
            if (name.Length > 2 || (name.Length == 2 && !int.TryParse(name[1], out n)))
            {
                return null;
            }
            System.Collections.Generic.IEnumerable<Transform> children = found == null
                ? Host.Roots().Select(g => g.transform) : found.Cast<Transform>();
            found = children.Where(c => c.name == name[0]).Skip(n).FirstOrDefault();
            if (found == null)
            {
                return null;
            }
        }
        return found.gameObject;
    }

    static string Press(string path, string name, string argument)
    {
        // A third word is refused rather than ignored.
        if (argument != null)
        {
            return "a control's event takes no argument: " + path + " " + name;
        }
        return Controls.Run(Find(path), path, name);
    }

    static string Type(string path, string text)
    {
        GameObject target = Find(path);
        if (target == null)
        {
            return "no object at " + path;
        }
        // A hidden object is refused even if it holds an input field.
        if (!target.activeInHierarchy)
        {
            return path + " is not shown";
        }
        UnityEngine.UI.InputField field = target.GetComponent<UnityEngine.UI.InputField>();
        if (field != null)
        {
            field.text = text;
            return null;
        }
        // TMP field is tried only when there is no UI InputField.
        TMPro.TMP_InputField tmpField = target.GetComponent<TMPro.TMP_InputField>();
        if (tmpField != null)
        {
            tmpField.text = text;
            return null;
        }
        return "no input field at " + path;
    }

    // The stand-in's screen: every shown text with its object path.
    public static void Look()
    {
        foreach (GameObject root in Host.Roots())
        {
            // Without includeInactive, inactive objects are skipped, so only what is shown gets
            // listed.
            foreach (Component text in root.GetComponentsInChildren<Component>())
            {
                string shown = Shown(text);
                if (!string.IsNullOrEmpty(shown))
                {
                    Console.WriteLine(PathOf(text.transform) + ": " + shown);
                }
            }
        }
    }

    static string Shown(Component component)
    {
        UnityEngine.UI.Text text = component as UnityEngine.UI.Text;
        if (text != null)
        {
            return text.enabled ? text.text : null;
        }
        TMPro.TMP_Text tmp = component as TMPro.TMP_Text;
        if (tmp != null)
        {
            return tmp.enabled ? tmp.text : null;
        }
        TextMesh mesh = component as TextMesh;
        // TextMesh has no enabled check; it is listed whenever it holds text.
        return mesh != null ? mesh.text : null;
    }

    public static string PathOf(Transform transform)
    {
        // Writes no "#n", so among siblings that share a name, Find resolves this path to the
        // first one.
        return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }
}
