// Stands in for UnityEngine.Input (keys, buttons, axis, touches), set each frame by the start through SetHeld/SetTouches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        A = 97, B, D = 100, G = 103, H, J = 106, N = 110, O, P, Q, U = 117, Y = 121,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        static HashSet<string> next = Set(null), held = Set(null), prev = Set(null);
        static List<float> nextTouches = new List<float>();
        static Touch[] touches = new Touch[0];

        static HashSet<string> Set(IEnumerable<string> names) => new HashSet<string>(names ?? new string[0], StringComparer.OrdinalIgnoreCase);
        public static void SetHeld(IEnumerable<string> names) { next = Set(names); if (next.Count == 0) held = Set(null); } // a release between commands counts
        public static void SetTouches(IEnumerable<float> xs) { nextTouches = xs?.ToList() ?? new List<float>(); if (nextTouches.Count == 0) touches = new Touch[0]; }

        internal static void Update()
        {
            prev = held;
            held = Set(next);
            Touch[] old = touches;
            // A lifted finger just drops out of the array here, while Unity reports it for one
            // more frame with phase Ended.
            touches = nextTouches.Select((x, i) => new Touch
            {
                position = new Vector2(x, Screen.height / 2f),
                phase = i >= old.Length ? TouchPhase.Began : old[i].position.x == x ? TouchPhase.Stationary : TouchPhase.Moved
            }).ToArray();
        }
        internal static void Clear() { next = Set(null); held = Set(null); prev = Set(null); nextTouches.Clear(); touches = new Touch[0]; }

        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => held.Contains(key.ToString()) && !prev.Contains(key.ToString());
        static bool Button(HashSet<string> s, string b) =>
            s.Contains(b) || (b == "Submit" && s.Contains("Return")) || (b == "Cancel" && s.Contains("Escape"));
        public static bool GetButton(string buttonName) => Button(held, buttonName);
        public static bool GetButtonDown(string buttonName) => Button(held, buttonName) && !Button(prev, buttonName);
        public static float GetAxis(string axisName)
        {
            // Gives the raw -1, 0 or 1 at once, while Unity's GetAxis eases keyboard input toward
            // that value over several frames.
            if (axisName != "Horizontal") return 0f;
            return (held.Contains("D") || held.Contains("RightArrow") ? 1f : 0f) - (held.Contains("A") || held.Contains("LeftArrow") ? 1f : 0f);
        }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }
}
