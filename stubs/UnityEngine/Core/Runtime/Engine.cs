// Stand-in for Unity: the engine's inside (object registry, lifecycle calls, coroutine scheduler, frame).
// Used from one thread: the host's (player/ or a test). Web requests only set their own fields from tasks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour mb, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static int frame;
        internal static bool quitRequested;

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name and parameter count (any access), declared below MonoBehaviour.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount) { found = m; break; }
                }
                if (found != null) break;
            }
            methods[(type, name, argCount)] = found;
            return found;
        }

        internal static void Call(object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, args.Length == 0 ? null : args);
                // Any message that returns an IEnumerator is started as a coroutine here, Awake
                // and Update included. Unity does this for Start but not for Awake or Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine); // IEnumerator Start()
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static bool Alive(MonoBehaviour mb) => !mb.destroyed && mb.go != null && !mb.go.destroyed;

        // ---- lifecycle -------------------------------------------------------------------

        internal static void Added(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (!mb.go.liveActive) return;
            Awake(mb);
            if (mb.go.liveActive && mb.enabled && Alive(mb)) SetLive(mb, true);
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
        }

        static void SetLive(MonoBehaviour mb, bool on)
        {
            if (mb.liveEnabled == on) return;
            mb.liveEnabled = on;
            Call(mb, on ? "OnEnable" : "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!Alive(mb) || !mb.go.liveActive) return;
            Awake(mb);
            SetLive(mb, mb.enabled);
        }

        // Brings Awake/OnEnable/OnDisable up to date with activeInHierarchy for g and everything below it.
        internal static void RefreshActivation(GameObject g)
        {
            if (g == null || g.destroyed) return;
            bool now = g.activeInHierarchy;
            if (now != g.liveActive)
            {
                g.liveActive = now;
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (now)
                    {
                        Awake(mb);
                        if (g.liveActive && mb.enabled && Alive(mb)) SetLive(mb, true);
                    }
                    else
                    {
                        SetLive(mb, false);
                        StopCoroutines(mb);
                    }
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
                RefreshActivation(child.go);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            switch (o)
            {
                case GameObject g:
                    foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.go);
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                    g.transform.parentT?.children.Remove(g.transform);
                    g.destroyed = true;
                    gameObjects.Remove(g);
                    break;
                case Transform t:
                    break; // a Transform goes with its GameObject only
                case Component c:
                    DestroyComponent(c);
                    c.go?.components.Remove(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                SetLive(mb, false);
                StopCoroutines(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                invokes.RemoveAll(i => ReferenceEquals(i.mb, mb));
            }
            c.destroyed = true;
        }

        // ---- coroutines ------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Alive(mb) || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour mb, Coroutine co)
        {
            if (co != null && ReferenceEquals(co.owner, mb) && coroutines.Contains(co)) Finish(co);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (ReferenceEquals(c.owner, mb)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            coroutines.Remove(c);
        }

        // Runs the coroutine up to its next wait.
        static void Step(Coroutine c)
        {
            c.waitingOn = null;
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitingOn = y;
                c.yieldFrame = frame;
                c.yieldedAtEndOfFrame = inEndOfFrame;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        enum Phase { Fixed, Normal, EndOfFrame }

        static bool inEndOfFrame;

        static bool Ready(Coroutine c, Phase p)
        {
            switch (c.waitingOn)
            {
                case WaitForEndOfFrame _:
                    return p == Phase.EndOfFrame && !(c.yieldFrame == frame && c.yieldedAtEndOfFrame);
                case WaitForFixedUpdate _:
                    return p == Phase.Fixed && c.yieldFrame < frame;
                case WaitForSeconds _:
                    return p == Phase.Normal && c.yieldFrame < frame && Time.time >= c.resumeAt;
                case YieldInstruction y:
                    return p == Phase.Normal && !y.KeepWaiting;
                default:
                    return p == Phase.Normal && c.yieldFrame < frame;
            }
        }

        static void RunCoroutines(Phase p)
        {
            inEndOfFrame = p == Phase.EndOfFrame;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c.owner)) { Finish(c); continue; }
                if (Ready(c, p)) Step(c);
            }
            inEndOfFrame = false;
        }

        internal static void Invoke(MonoBehaviour mb, string method, float delay)
        {
            invokes.Add((mb, method, Time.time + delay));
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (Time.time < i.due) continue;
                invokes.Remove(i);
                // Call skips a method name it cannot find without a word, where Unity logs an
                // error for an Invoke it cannot call.
                if (Alive(i.mb)) Call(i.mb, i.method);
            }
        }

        // ---- the frame -------------------------------------------------------------------

        internal static void Frame()
        {
            frame++;
            // No FixedUpdate message is sent, and this fixed phase runs exactly once per frame.
            // Unity may run its fixed step zero or several times in a frame and calls FixedUpdate
            // in each.
            RunCoroutines(Phase.Fixed);
            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour mb in list)
            {
                if (!mb.started && mb.awoken && Alive(mb) && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in list)
                if (mb.started && Alive(mb) && mb.isActiveAndEnabled) Call(mb, "Update");
            RunCoroutines(Phase.Normal);
            RunInvokes();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Alive(mb) && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            // OnGUI is called once, and only on frames that have a typed event. Unity calls it on
            // every frame, several times, for layout and repaint as well as for input.
            if ((Event.current = Event.typed) != null)
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.started && Alive(mb) && mb.isActiveAndEnabled) Call(mb, "OnGUI");
            Event.current = Event.typed = null;
            RunCoroutines(Phase.EndOfFrame);
            // Pending destroys run after the end-of-frame coroutines, so those coroutines still
            // see the objects alive. Unity finishes destroying before rendering, which comes
            // before WaitForEndOfFrame resumes.
            ProcessDestroys();
            SceneManagement.SceneManager.LoadPending();
        }

        internal static void ProcessDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void SendToAll(string method, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Alive(mb) && mb.awoken) Call(mb, method, args);
        }

        internal static void Reset()
        {
            foreach (GameObject g in gameObjects.ToArray())
                if (!g.destroyed && g.transform.parentT == null) DestroyNow(g);
            foreach (GameObject g in gameObjects.ToArray()) DestroyNow(g);
            gameObjects.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            frame = 0;
            quitRequested = false;
            SceneManagement.SceneManager.Reset();
        }
    }
}
