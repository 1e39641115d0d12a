// Stand-in for the Unity player loop. Host holds the calls that only the host program makes
// (registering and loading scenes, running frames, pressing keys, setting axes, marking prefabs);
// the rest of the stand-in keeps Unity's names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static int loading;
        private static int pendingScene = -1;
        private static float fixedAccumulator;

        public static bool quitRequested;
        /// <summary>Exceptions thrown by the game's messages and coroutines; the player logs them and goes on.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static int activeSceneIndex = -1;
        /// <summary>Where Debug and Application.OpenURL print; the console unless a caller replaces it.</summary>
        public static Action<string> log = Console.WriteLine;

        // ---------- host calls ----------

        /// <summary>Registers a scene under its name; the first registered gets build index 0.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>Forgets every object, scene, key and setting, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            scenes.Clear();
            loading = 0;
            pendingScene = -1;
            activeSceneIndex = -1;
            fixedAccumulator = 0f;
            quitRequested = false;
            exceptions.Clear();
            Time.ResetClock();
            Input.ResetAll();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Screen.ResetScreen();
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
            PlayerPrefs.Reload();
            EventSystem.ResetPointer();
            Physics.ResetContacts();
            AudioSource.playedAtPoint.Clear();
            RenderTexture.active = null;
            RenderTexture.temporary.Clear();
        }

        public static void SetPersistentDataPath(string path)
        {
            Application.dataPathOverride = path;
            PlayerPrefs.Reload();
        }

        /// <summary>Loads a scene at once, as the player does with the first scene.</summary>
        public static void LoadSceneNow(int index)
        {
            pendingScene = index;
            SwitchScene();
        }

        /// <summary>Marks a GameObject hierarchy as an asset (a prefab): not in the scene, no messages.</summary>
        public static GameObject MarkAsset(GameObject go)
        {
            go.isAsset = true;
            foreach (Transform child in go.transform.children) MarkAsset(child.gameObject);
            return go;
        }

        /// <summary>Runs a UI event as the event system does: what the game throws is logged and play goes on.</summary>
        public static void Dispatch(Action uiEvent)
        {
            try
            {
                uiEvent();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        public static void PressKey(KeyCode key) { Input.Press(key); }
        public static void ReleaseKey(KeyCode key) { Input.Release(key); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            // Fixed steps have no cap like Unity's Time.maximumDeltaTime, so a large timeScale
            // runs as many FixedUpdate calls as the accumulated time needs. At timeScale 1 with a
            // 0.02 s step, 60 frames add 1 s and run about 50 steps.
            Time.BeginFrame();
            Input.BeginFrame();
            StartPhase();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Send("Update");
            RunCoroutines();
            Send("LateUpdate");
            EndOfFrame();
        }

        /// <summary>Runs frames for at least that much unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds * 60f - 1e-3f));
            for (int i = 0; i < frames && !quitRequested; i++) Frame();
        }

        /// <summary>Every GameObject of the loaded scene, active or not, in creation order.</summary>
        public static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in objects)
            {
                if (!go.destroyed && !go.isAsset) list.Add(go);
            }
            return list;
        }

        // ---------- engine internals ----------

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static bool IsUiType(Type t)
        {
            return typeof(RectTransform).IsAssignableFrom(t) || typeof(UIBehaviour).IsAssignableFrom(t)
                || t == typeof(Canvas) || t == typeof(CanvasGroup) || t == typeof(CanvasRenderer);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponentAttribute req in type.GetCustomAttributes(typeof(RequireComponentAttribute), true))
            {
                foreach (Type t in req.types)
                {
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            Serializer.FillDefaults(c);
            if (loading == 0 && !go.isAsset && go.activeInHierarchy) Wake(c);
            return c;
        }

        private static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                CallMessage(c, "Awake");
            }
            var b = c as Behaviour;
            if (b != null && b.enabled && !c.enabledCalled && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enabledCalled = true;
                CallMessage(c, "OnEnable");
            }
        }

        private static void Sleep(Component c)
        {
            if (c.enabledCalled)
            {
                c.enabledCalled = false;
                CallMessage(c, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (loading > 0 || go.isAsset) return;
            if (nowActive) WakeTree(go);
            else SleepTree(go);
        }

        private static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy || go.isAsset) return;
            foreach (Component c in go.components.ToArray()) Wake(c);
            foreach (Transform child in go.transform.children.ToArray()) WakeTree(child.gameObject);
        }

        private static void SleepTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Sleep(c);
                var mb = c as MonoBehaviour;
                if (mb != null) StopAllCoroutines(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) SleepTree(child.gameObject);
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (loading > 0 || b.gameObject == null || b.gameObject.isAsset || !b.gameObject.activeInHierarchy || !b.awoken) return;
            if (enabled) Wake(b);
            else Sleep(b);
        }

        internal static object CallMessage(object target, string message, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        private static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        private static MethodInfo FindMethod(Type type, string message, int argCount)
        {
            string key = type.FullName + "." + message + "/" + argCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == message && (n == argCount || n == 0)) { found = m; break; }
                }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && mb.enabled && mb.awoken) list.Add(mb);
                }
            }
            return list;
        }

        private static void StartPhase()
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.started || !mb.isActiveAndEnabled || mb.destroyed) continue;
                mb.started = true;
                var routine = CallMessage(mb, "Start") as IEnumerator;
                if (routine != null) StartCoroutine(mb, routine);
            }
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.started || !mb.isActiveAndEnabled || mb.destroyed) continue;
                CallMessage(mb, message);
            }
        }

        /// <summary>Sends a message to every MonoBehaviour of an active GameObject, enabled or not, as physics messages go.</summary>
        internal static void SendTo(GameObject go, string message, object arg)
        {
            if (go == null || go.destroyed || go.isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.awoken) CallMessage(mb, message, arg);
            }
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy || owner.gameObject.isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.gameObject.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null) co.done = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (object)owner) co.done = true;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (IsWaiting(co)) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static bool IsWaiting(Coroutine co)
        {
            if (co.yieldFrame == Time.frameCount) return true;
            object w = co.waitingOn;
            if (w is WaitForSeconds) return Time.time < co.resumeAt;
            if (w is Coroutine) return !((Coroutine)w).done;
            return false;
        }

        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.done = true;
                    Report(e);
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                if (co.done) return;
                object current = top.Current;
                co.waitingOn = current;
                if (current is IEnumerator)
                {
                    co.stack.Push((IEnumerator)current);
                    continue;
                }
                if (current is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
                if (current is Coroutine && ((Coroutine)current).done) continue;
                co.yieldFrame = Time.frameCount;
                return;
            }
        }

        /// <summary>Ends a coroutine; those that wait on it go on at once.</summary>
        private static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine waiter in coroutines.ToArray())
            {
                if (!waiter.done && waiter.waitingOn == co) Advance(waiter);
            }
        }

        // ---------- destruction and scenes ----------

        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null)) return;
            pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy && !go.isAsset) SleepTree(go);
                DestroyTree(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                return;
            }
            var c = obj as Component;
            if (c != null)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                Sleep(c);
                if (c.awoken) CallMessage(c, "OnDestroy");
                var mb = c as MonoBehaviour;
                if (mb != null) StopAllCoroutines(mb);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken && !go.isAsset) CallMessage(c, "OnDestroy");
                var mb = c as MonoBehaviour;
                if (mb != null) StopAllCoroutines(mb);
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        private static void EndOfFrame()
        {
            foreach (Object o in pendingDestroys.ToArray()) DestroyNow(o);
            pendingDestroys.Clear();
            if (pendingScene >= 0) SwitchScene();
        }

        internal static void RequestScene(int index)
        {
            if (index >= 0 && index < scenes.Count) pendingScene = index;
            else Debug.LogError("Scene with build index " + index + " couldn't be loaded because it is not registered");
        }

        internal static void RequestScene(string name)
        {
            for (int i = 0; i < scenes.Count; i++)
            {
                if (scenes[i].Key == name) { pendingScene = i; return; }
            }
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it is not registered");
        }

        internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : string.Empty; }

        private static void SwitchScene()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.transform.parent != null) continue;
                DestroyNow(go);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            activeSceneIndex = index;
            loading++;
            try
            {
                scenes[index].Value();
            }
            finally
            {
                loading--;
            }
            Time.timeSinceLevelLoad = 0f;
            // Each scene brings its own render settings.
            RenderSettings.fogDensity = 0.01f;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.destroyed) WakeTree(go);
            }
        }
    }
}
