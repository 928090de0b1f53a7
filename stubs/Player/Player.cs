// The player: stands in for the engine's host program. It loads the project's scripts, runs the
// start-up hooks, loads the first scene and steps frames, reading one command a line from a file
// or from standard input (see README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
    public const string FirstScene = "TALLELOR.Scenes.Splash";

    // The program keeps the frames to the clock, as the engine does, so that work on other
    // threads (the QR decoder) and downloads get their real time; tests run the frames at once.
    static bool realTime;

    public static int Main(string[] args)
    {
        // Loads the scripts' assembly so that its types are found by name.
        System.Reflection.Assembly.Load("Catalogue");
        Engine.Boot(FirstScene);
        realTime = true;
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            Console.WriteLine("> " + line);
            Console.Write(Run(line));
        }
        return 0;
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "frames": Engine.Frames(int.Parse(words[1])); return "";
            case "seconds":
                float until = Time.unscaledTime + float.Parse(words[1], CultureInfo.InvariantCulture);
                var clock = System.Diagnostics.Stopwatch.StartNew();
                float start = Time.unscaledTime;
                while (Time.unscaledTime < until)
                {
                    Engine.Step();
                    int ahead = (int)((Time.unscaledTime - start) * 1000 - clock.ElapsedMilliseconds);
                    if (realTime && ahead > 0) System.Threading.Thread.Sleep(ahead);
                }
                return "";
            case "tap":
            {
                GameObject go = FindPath(rest);
                if (go == null) return "no object at " + rest + "\n";
                Input.QueueTap(go);
                RunQueued();
                return "";
            }
            case "drag":
            {
                // The last two words are DX and DY; the path, which may hold spaces, is the rest.
                string path = string.Join(" ", words, 1, words.Length - 3);
                GameObject go = FindPath(path);
                if (go == null) return "no object at " + path + "\n";
                Input.QueueDrag(go, float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture), float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture));
                RunQueued();
                return "";
            }
            case "wheel":
                Input.SetAxis("Mouse ScrollWheel", float.Parse(words[1], CultureInfo.InvariantCulture));
                Engine.Step();
                Input.SetAxis("Mouse ScrollWheel", 0f);
                return "";
            case "key": Input.QueueKey(Input.KeyByName(rest)); RunQueued(); return "";
            case "type": Input.QueueText(rest); RunQueued(); return "";
            case "scene": return SceneManager.GetActiveScene().name + "\n";
            case "dump":
            {
                var sb = new StringBuilder();
                if (rest.Length == 0) foreach (GameObject root in Engine.Roots()) Dump(root, 0, sb);
                else { GameObject go = FindPath(rest); if (go == null) return "no object at " + rest + "\n"; Dump(go, 0, sb); }
                return sb.ToString();
            }
            default: return "unknown command: " + words[0] + "\n";
        }
    }

    static void RunQueued()
    {
        while (Input.QueuedFrames > 0) Engine.Step();
    }

    /// <summary>A hierarchy path from a root object, e.g. TALLELOR.Scenes.Landing/Content/Preview/BtnLearnMore.</summary>
    public static GameObject FindPath(string path)
    {
        if (path.EndsWith("]") || path.Contains("]/")) return FindIndexed(path);
        // An object that is there wins over one that a placeholder would make; of several with the
        // same path (two popups of one prefab), the last, which is drawn on top.
        GameObject there = Engine.SceneObjects().LastOrDefault(g => PathOf(g) == path);
        if (there != null) return there;
        foreach (GameObject root in Engine.Roots())
        {
            if (path == root.name) return root;
            if (path.StartsWith(root.name + "/"))
            {
                Transform t = root.transform.Find(path.Substring(root.name.Length + 1));
                if (t != null) return t.gameObject;
            }
        }
        return null;
    }

    // A path with steps such as Category(Clone)[1]: the i-th of the same-named children, from 0.
    static GameObject FindIndexed(string path)
    {
        Transform at = null;
        foreach (string step in path.Split('/'))
        {
            int open = step.LastIndexOf('[');
            int index = -1;
            string name = open > 0 && step.EndsWith("]") && int.TryParse(step.Substring(open + 1, step.Length - open - 2), out index) ? step.Substring(0, open) : step;
            var same = (at == null ? Engine.Roots().Select(g => g.transform) : at.Cast<Transform>()).Where(t => t.name == name).ToList();
            at = index < 0 ? same.LastOrDefault() ?? at?.Find(name) : index < same.Count ? same[index] : null;
            if (at == null) return null;
        }
        return at.gameObject;
    }

    static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    static void Dump(GameObject go, int depth, StringBuilder sb)
    {
        sb.Append(new string(' ', depth * 2)).Append(go.name);
        if (!go.activeSelf) sb.Append(" (inactive)");
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case TMPro.TMP_Text t: sb.Append(" text=\"").Append(t.text.Replace("\n", "\\n")).Append('"'); break;
                case UnityEngine.UI.Text t: sb.Append(" text=\"").Append(t.text.Replace("\n", "\\n")).Append('"'); break;
                case UnityEngine.UI.Image img:
                    sb.Append(" fill=").Append(img.fillAmount.ToString("0.###", CultureInfo.InvariantCulture));
                    if (img.sprite != null) sb.Append(" sprite=").Append(img.sprite.name);
                    break;
            }
        }
        sb.Append('\n');
        foreach (Transform child in go.transform) Dump(child.gameObject, depth + 1, sb);
    }
}
