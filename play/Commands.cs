/*
 * Parses one typed line into a command, runs it against the Engine, and answers with an optional
 * error line followed by the status report. frames and touch set the held input, step the Engine a
 * number of frames, then clear the input again. click finds a whitelisted component on a scene
 * object by reflection, calls one of its public methods and runs one frame. screen and focus pass
 * straight through. Because every reply ends with Status, the caller always sees the scene as it
 * stands after the command.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The typed commands of the start (tests run the same ones): frames, touch, click, screen, focus.
public static class Commands
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    // Only the components that the game's buttons are on: no start reaches the purchase checks behind GeneralManager or MainosManager.
    static readonly string[] Clickable = { "GameManager", "RatePanels", "Purchaser", "Selaamo", "CarCtrl" };

    public static string Execute(string line)
    {
        // Spaces and tabs both split words, and runs of them collapse, so "frames  5" gives
        // ["frames","5"].
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        // A blank line is no error; it only reports the status.
        if (w.Length == 0) return Status();
        string err = null;
        try
        {
            switch (w[0])
            {
                case "frames":
                    // Every word from the third on is held for all the frames, e.g. "frames 30
                    // Handbrake" holds Handbrake for 30 frames.
                    Input.SetHeld(w.Skip(2));
                    Engine.Frames(int.Parse(w[1]));
                    // Clearing afterwards means the next command starts with nothing held.
                    Input.SetHeld(new string[0]);
                    break;
                case "touch":
                    // Touch positions are parsed with the invariant culture, so "touch 20 1000"
                    // touches x=1000 for 20 frames on any machine locale.
                    Input.SetTouches(w.Skip(2).Select(x => float.Parse(x, Inv)));
                    Engine.Frames(int.Parse(w[1]));
                    Input.SetTouches(new float[0]);
                    break;
                // Everything after the target is joined back with single spaces into one argument.
                case "click": err = Click(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null); break;
                case "screen": Screen.SetResolution(int.Parse(w[1]), int.Parse(w[2]), true); break;
                case "focus": Engine.Focus(w[1] == "on"); break;
                default: err = "error: unknown command '" + w[0] + "' (frames, touch, click, screen, focus)"; break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is OverflowException)
        {
            // A missing word gives IndexOutOfRange, a non-number gives Format, and a too large
            // number gives Overflow; any other exception still propagates.
            err = "error: bad arguments: " + line.Trim();
        }
        return err == null ? Status() : err + "\n" + Status();
    }

    // What a UI button does: call Component.Method(arg) on the live scene object that has the component, then one frame.
    static string Click(string target, string arg)
    {
        // The last dot splits off the method; dot < 1 rejects a target with no dot (-1) and one
        // that starts with a dot (0).
        int dot = target.LastIndexOf('.');
        if (dot < 1) return "error: click Component.Method [arg]";
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        // The whitelist is checked before any reflection, so a name outside Clickable is never
        // looked up.
        if (!Clickable.Contains(typeName)) return "error: no button reaches " + typeName + " (" + string.Join(", ", Clickable) + ")";
        // The lookup is by bare type name in GameManager's assembly.
        Type type = typeof(GameManager).Assembly.GetType(typeName);
        // This closes the generic GetComponent<T>() over the named type, since the type is only
        // known at run time.
        MethodInfo get = typeof(GameObject).GetMethods().First(m => m.Name == "GetComponent" && m.IsGenericMethodDefinition && m.GetParameters().Length == 0).MakeGenericMethod(type);
        var objs = Engine.SceneObjects.ToList();
        // Active objects are tried first, then all objects as a fallback; the (Component) cast
        // uses Unity's bool check, which also skips destroyed components.
        object comp = objs.Where(g => g.activeInHierarchy).Concat(objs).Select(g => get.Invoke(g, null)).FirstOrDefault(c => c != null && (Component)c);
        if (comp == null) return "error: no " + typeName + " in the scene";
        // The overload is chosen by arity: with no argument only parameterless methods match; with
        // one, it takes the first single-parameter overload of a supported type.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1))
            .FirstOrDefault(m => arg == null || new[] { typeof(int), typeof(float), typeof(string), typeof(bool), typeof(Vector3) }.Contains(m.GetParameters()[0].ParameterType));
        if (method == null) return "error: no public " + typeName + "." + methodName + (arg == null ? "()" : "(int|float|string|bool|Vector3)");
        object[] args = null;
        if (arg != null)
        {
            Type p = method.GetParameters()[0].ParameterType;
            // Vector3 takes "x,y,z"; other types go through Convert.ChangeType with the invariant
            // culture, e.g. "-1" becomes an int.
            try { args = new[] { p == typeof(Vector3) ? ParseVector3(arg) : Convert.ChangeType(arg, p, Inv) }; }
            catch (Exception e) when (e is FormatException || e is OverflowException) { return "error: '" + arg + "' is not a " + p.Name + (p == typeof(Vector3) ? " (x,y,z)" : ""); }
        }
        object result;
        // When the method throws, a frame still runs and the inner exception's type and message
        // are reported.
        try { result = method.Invoke(comp, args); }
        catch (TargetInvocationException e) { Engine.Frame(); return "error: " + target + " threw " + e.InnerException.GetType().Name + ": " + e.InnerException.Message; }
        Engine.Frame();
        // A void method returns null, so only the status follows; any other method is shown as "->
        // value".
        return method.ReturnType == typeof(void) ? null : "-> " + result;
    }

    static object ParseVector3(string arg)
    {
        float[] v = arg.Split(',').Select(x => float.Parse(x, Inv)).ToArray();
        // "1,2" gives two values and so a FormatException, which Click reports as "not a Vector3
        // (x,y,z)".
        if (v.Length != 3) throw new FormatException();
        return new Vector3(v[0], v[1], v[2]);
    }

    // The status line (scene, game time, player position, cops, camera size, selected car), then every Text on screen.
    public static string Status()
    {
        var sb = new StringBuilder();
        GameManager gm = GameManager.Instance;
        sb.Append("[" + SceneManager.GetActiveScene().name + "]");
        // Scenes without a GameManager, such as menus, get only the time since the level loaded.
        if (gm)
        {
            Vector3 p = gm.playerPos();
            sb.Append(string.Format(Inv, " t={0:0.0} player=({1:0.0},{2:0.0},{3:0.0}) cops={4} cam={5:0.0}", gm.getTimeScore(), p.x, p.y, p.z, gm.activeEnemies.Count, gm.mainCam.orthographicSize));
        }
        else sb.Append(string.Format(Inv, " t={0:0.0}", Time.timeSinceLevelLoad));
        // The car is shown only once car data exists, with " (locked)" appended for a locked car.
        if (GeneralManager.Instance && GeneralManager.Instance.cars != null) sb.Append(" car=" + GeneralManager.Instance.getCurrentCarName() + (GeneralManager.Instance.isCurrentUnlocked() ? "" : " (locked)"));
        foreach (GameObject go in Engine.SceneObjects.Where(g => g.activeInHierarchy))
        {
            // In the selaamo scene, every root object without a Selaamo component is listed with
            // its yaw.
            if (SceneManager.GetActiveScene().name == "selaamo" && go.transform.parent == null && go.GetComponent<Selaamo>() == null)
                sb.Append(string.Format(Inv, "\nPiece {0} turned {1:0}", go.name, go.transform.eulerAngles.y));
            Text t = go.GetComponent<Text>();
            // Colour tags are stripped and newlines become " | ", so "LOCKED\n\nPICK" shows as
            // "LOCKED |  | PICK".
            if (t != null && t.enabled && !string.IsNullOrEmpty(t.text))
                sb.Append("\nText " + go.name + ": " + Regex.Replace(t.text, "</?color[^>]*>", "").Replace("\n", " | "));
        }
        return sb.ToString();
    }
}
