/*
 * Stand-in for the Unity engine's loop and screen, not the engine itself. A frame calls Start once
 * on each enabled component before its first Update, then Update on the enabled components, steps
 * each running coroutine once (any yield resumes on the next frame, whether or not its component
 * is enabled), then OnGUI on the enabled components, all in the order the components were added.
 * What OnGUI draws in a frame is the screen: one line a texture, label or button, the buttons
 * numbered 1, 2, ... in drawing order. Play runs frames until the screen stays the same, prints
 * it, and reads the number of the button to click on the next frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Coroutine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator routine;
            public bool stopped;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> components = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool quitting;
        static List<string> screen = new List<string>();
        static string lastLabel;
        static int buttons, click;

        /// <summary>True once Application.Quit has been called.</summary>
        public static bool Quitting
        {
            get { return quitting; }
        }

        /// <summary>Clears the scene, so that a new one can be built.</summary>
        public static void Reset()
        {
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            quitting = false;
            click = 0;
        }

        internal static void Step(Coroutine c)
        {
            if (!c.stopped && !c.routine.MoveNext())
                Stop(c.owner, c.name);
        }

        /// <summary>Stops the owner's coroutines of that name, or all of them where name is null.</summary>
        internal static void Stop(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner && (name == null || c.name == name))
                    c.stopped = true;
            coroutines.RemoveAll(c => c.stopped);
        }

        /// <summary>Runs one frame and returns its screen.</summary>
        public static string Frame()
        {
            foreach (MonoBehaviour c in components.ToArray())
                if (c.enabled && !c.started)
                {
                    c.started = true;
                    c.Call("Start");
                }
            foreach (MonoBehaviour c in components.ToArray())
                if (c.enabled)
                    c.Call("Update");
            foreach (Coroutine c in coroutines.ToArray())
                Step(c);

            screen.Clear();
            lastLabel = null;
            buttons = 0;
            foreach (MonoBehaviour c in components.ToArray())
                if (c.enabled)
                {
                    GUI.Reset();
                    c.Call("OnGUI");
                }
            click = 0;
            return string.Join("\n", screen);
        }

        /// <summary>
        /// Runs frames until the screen has stayed the same for a few frames, or the program quits,
        /// and returns that screen.
        /// </summary>
        public static string Still()
        {
            string last = null;
            for (int same = 0, frame = 0; same < 3 && !quitting; frame++)
            {
                if (frame == 100000)
                    throw new InvalidOperationException("The screen never stays still: " + last);
                string now = Frame();
                same = now == last ? same + 1 : 0;
                last = now;
            }
            return last;
        }

        /// <summary>The button of that number is clicked on the next frame.</summary>
        public static void Click(int button)
        {
            click = button;
        }

        /// <summary>
        /// Prints each still screen once, and reads a line after each: a number clicks that button.
        /// The end of input, or Application.Quit, ends the program.
        /// </summary>
        public static void Play(TextReader input, TextWriter output)
        {
            string shown = null;
            while (true)
            {
                string now = Still();
                if (quitting)
                    return;
                if (now != shown)
                {
                    output.WriteLine(now);
                    output.WriteLine("--- the number of a button to click:");
                    shown = now;
                }
                string line = input.ReadLine();
                if (line == null)
                    return;
                int.TryParse(line.Trim(), out click);
            }
        }

        internal static void Draw(string line)
        {
            screen.Add(line);
            lastLabel = null;
        }

        internal static void DrawLabel(string text, string line)
        {
            if (text == lastLabel)
                screen.RemoveAt(screen.Count - 1);
            Draw(line);
            lastLabel = text;
        }

        internal static bool Button(string caption)
        {
            Texture2D background = GUI.skin == null ? null : GUI.skin.button.normal.background;
            Draw("button " + ++buttons + ": " + caption + (background == null ? string.Empty : " [" + background.name + "]"));
            return buttons == click;
        }
    }
}
