// The stand-in's own runtime (not a Unity type): the live objects, the frame loop with Unity's
// message order, coroutines, Invoke, deferred destruction and scene loading from the host's table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        private static readonly List<(string name, bool additive, AsyncOperation operation)> loads = new List<(string, bool, AsyncOperation)>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

        internal static string loadedLevelName = "";

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToList()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); loads.Clear();
            loadedLevelName = "";
            Physics.Reset();
        }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> Live() { return objects.Where(go => !go.destroyed).ToList(); }

        // ---- messages ----

        private static MethodInfo[] Find(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition && !list.Any(l => l.GetBaseDefinition() == m.GetBaseDefinition() && m.IsVirtual)));
                methods[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        // Calls a message method by name; true when the component has one. Exceptions are logged.
        internal static bool Call(Component target, string name, object[] args = null, bool any = false)
        {
            args = args ?? new object[0];
            MethodInfo method = Find(target.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == args.Length)
                ?? (any ? Find(target.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == 0) : null);
            if (method == null) return false;
            object result = InvokeMethod(target, method, method.GetParameters().Length == 0 ? new object[0] : args);
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, null);
            return true;
        }

        internal static object Invoke(Component target, string name, object[] args)
        {
            MethodInfo method = Find(target.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == args.Length);
            if (method == null)
            {
                Debug.LogError("Method " + name + " not found on " + target.GetType().Name);
                return null;
            }
            return InvokeMethod(target, method, args);
        }

        private static object InvokeMethod(Component target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // ---- lifecycle ----

        internal static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Call(c, "Awake");
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (c is Behaviour b && b.enabled) Call(c, "OnEnable");
            if (c is MonoBehaviour mb && !mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in root.Subtree(false).ToList())
                foreach (Component c in go.components.ToList()) Awaken(c);
        }

        internal static void ActiveChanged(GameObject root, bool nowActive)
        {
            foreach (GameObject go in nowActive ? root.Subtree(false).ToList() : Inactive(root).ToList())
                foreach (Component c in go.components.ToList())
                {
                    if (c.destroyed) continue;
                    if (nowActive)
                    {
                        if (!c.awoken) Awaken(c);
                        else if (c is Behaviour b && b.enabled) Call(c, "OnEnable");
                    }
                    else
                    {
                        if (c.awoken && c is Behaviour b && b.enabled) Call(c, "OnDisable");
                        StopCoroutines(co => co.owner == c);
                    }
                }
        }

        // The objects that were active under root before it was deactivated.
        private static IEnumerable<GameObject> Inactive(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf)
                    foreach (GameObject inner in Inactive(child.gameObject)) yield return inner;
        }

        internal static void ScheduleDestroy(Object target, float time)
        {
            if (!destroys.Any(d => ReferenceEquals(d.target, target))) destroys.Add((target, time));
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (Transform child in go.transform.children.ToList()) DestroyGameObject(child.gameObject);
            foreach (Component c in go.components.ToList()) Teardown(c, active);
            go.transform.SetParentSilently(null);
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            // A Transform passed here takes its whole GameObject with it. Unity refuses to destroy
            // a Transform component on its own and logs an error instead.
            if (c is Transform) { DestroyGameObject(c.gameObject); return; }
            Teardown(c, c.gameObject.activeInHierarchy);
            c.gameObject.components.Remove(c);
        }

        private static void Teardown(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c.awoken && active && c is Behaviour b && b.enabled) Call(c, "OnDisable");
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            StopCoroutines(co => co.owner == c);
            if (c is MonoBehaviour mb) pendingStart.Remove(mb);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which).ToList()) { c.done = true; coroutines.Remove(c); }
        }

        private static void Step(Coroutine c)
        {
            bool moved;
            try
            {
                moved = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                moved = false;
            }
            if (c.done) return;
            if (!moved) { c.done = true; coroutines.Remove(c); return; }
            object yielded = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            if (yielded is IEnumerator nested) yielded = StartCoroutine(c.owner, nested, null);
            if (yielded is WaitForSeconds wait) c.resumeTime = Time.time + wait.seconds;
            c.waitingOn = yielded;
        }

        private static bool Ready(Coroutine c)
        {
            if (c.waitingOn is WaitForEndOfFrame || c.yieldFrame >= Time.frameCount) return false;
            if (c.waitingOn is Coroutine inner) return inner.done;
            if (c.waitingOn is WaitForSeconds) return Time.time >= c.resumeTime;
            if (c.waitingOn is IWaitable waitable) return waitable.Done;
            return true;
        }

        // ---- the frame ----

        internal static void Frame()
        {
            Time.Advance();
            RunStarts();
            NavMeshAgent.Step();
            // This loop sends no FixedUpdate message. Unity calls FixedUpdate on its behaviours
            // before each physics step.
            Physics.Step();
            foreach (MonoBehaviour mb in Running()) if (mb.started) Call(mb, "Update");
            foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (invoke.owner && invoke.owner.gameObject.activeInHierarchy) Invoke(invoke.owner, invoke.method, new object[0]);
            }
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && Ready(c)) Step(c);
            foreach (MonoBehaviour mb in Running()) if (mb.started) Call(mb, "LateUpdate");
            // The immediate-mode GUI (GUI): OnGUI once a frame, after LateUpdate.
            GUI.BeginFrame();
            foreach (MonoBehaviour mb in Running()) if (mb.started) Call(mb, "OnGUI");
            GUI.EndFrame();
            foreach (var load in loads.ToList())
            {
                loads.Remove(load);
                LoadLevel(load.name, load.additive);
                load.operation.Finish();
            }
            foreach (Coroutine c in coroutines.Where(c => c.waitingOn is WaitForEndOfFrame).ToList())
                if (!c.done) Step(c);
            foreach (var d in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(d);
                d.target.DestroyNow();
            }
        }

        private static void RunStarts()
        {
            while (true)
            {
                MonoBehaviour next = pendingStart.FirstOrDefault(mb => mb.enabled && mb.gameObject.activeInHierarchy);
                if (next == null) return;
                pendingStart.Remove(next);
                next.started = true;
                Call(next, "Start");
            }
        }

        private static List<MonoBehaviour> Running()
        {
            return Live().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>())
                .Where(mb => mb.enabled && !mb.destroyed).ToList();
        }

        internal static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Running()) Call(mb, "OnApplicationPause", new object[] { paused });
        }

        internal static void SendToNamed(string objectName, string methodName, string message)
        {
            GameObject target = Live().FirstOrDefault(go => go.name == objectName);
            if (target == null) Debug.LogError("UnitySendMessage: no GameObject named " + objectName);
            else target.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Schedule(MonoBehaviour owner, string method, float delay) { invokes.Add((owner, method, Time.time + delay)); }

        // ---- scenes ----

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            var operation = new AsyncOperation();
            loads.Add((name, additive, operation));
            return operation;
        }

        internal static void LoadLevel(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in Live().Where(go => go.transform.parent == null && !go.keptOnLoad && (go.hideFlags & HideFlags.DontSave) == 0))
                    DestroyGameObject(go);
                loadedLevelName = name;
            }
            // A name missing from the table has already cleared the current scene and set
            // loadedLevelName by this point, and then loads nothing. Unity logs an error for a
            // scene that is not in the build and leaves the current scene as it is.
            if (!EngineHost.Scenes.TryGetValue(name, out Type[] roots))
            {
                Debug.Log("Scene '" + name + "' is not in the host's scene table: loaded empty");
                roots = new Type[0];
            }
            Debug.Log("Loaded scene " + name + (additive ? " (additive)" : ""));
            var built = new List<GameObject>();
            foreach (Type type in roots)
            {
                var go = new GameObject(type.Name) { loading = true };
                Fill(go.AddComponent(type));
                if (EngineHost.Companions.TryGetValue(type, out Type[] companions))
                    foreach (Type companion in companions) go.AddComponent(companion);
                built.Add(go);
            }
            EngineHost.RaiseSceneBuilt(name);
            foreach (GameObject go in built) go.loading = false;
            foreach (GameObject go in built) Activate(go);
        }

        // As a scene file would: every public field of an engine or UI toolkit type that is still
        // null gets a blank object; fields of the game's own types stay null unless the host names
        // the components their object holds (FieldComponents), and arrays and lists of engine types
        // get the number of blanks FieldCounts gives.
        internal static void Fill(Component component)
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type type = field.FieldType;
                if (EngineHost.FieldCounts.TryGetValue((component.GetType(), field.Name), out int count))
                {
                    Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var items = type.IsArray ? Array.CreateInstance(element, count) : (System.Collections.IList)Activator.CreateInstance(type);
                    for (int i = 0; i < count; i++)
                    {
                        Object item = Blank(element, field.Name + i, component.transform, component.GetType(), field.Name);
                        if (type.IsArray) items[i] = item; else items.Add(item);
                    }
                    field.SetValue(component, items);
                    continue;
                }
                if (field.IsInitOnly || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract || field.GetValue(component) != null) continue;
                if ((type.Namespace ?? "").StartsWith("Cynora") && !EngineHost.FieldComponents.ContainsKey((component.GetType(), field.Name))) continue;
                if ((type == typeof(GameObject) || type == typeof(Transform)) && EngineHost.Prefabs.TryGetValue((component.GetType(), field.Name), out Type[] roots))
                {
                    GameObject prefab = Prefab(field.Name, roots, component.transform);
                    field.SetValue(component, type == typeof(Transform) ? (object)prefab.transform : prefab);
                }
                else field.SetValue(component, Blank(type, field.Name, component.transform, component.GetType()));
            }
        }

        // A prefab the scene file links to: a GameObject holding the given components (filled in
        // turn), kept under an inactive holder so that it never runs itself; its copies do.
        private static GameObject Prefab(string name, Type[] roots, Transform parent)
        {
            var holder = new GameObject(name + " (prefab)") { loading = true };
            holder.SetActive(false);
            // Unlike a Unity prefab asset, the holder lives in the scene under the referencing
            // object. It is destroyed along with that object, on a non-additive load too, and
            // look-ups by name over the live objects can find it.
            holder.transform.SetParentSilently(parent);
            var prefab = new GameObject(name) { loading = true };
            prefab.transform.SetParentSilently(holder.transform);
            foreach (Type type in roots) Fill(prefab.AddComponent(type));
            prefab.loading = holder.loading = false;
            return prefab;
        }

        private static Object Blank(Type type, string name, Transform parent, Type owner, string field = null)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            var go = new GameObject(name) { loading = true };
            go.transform.SetParentSilently(parent);
            bool ownType = (type.Namespace ?? "").StartsWith("Cynora");
            Object blank = type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : ownType ? null : (Object)go.AddComponent(type);
            if (EngineHost.FieldComponents.TryGetValue((owner, field ?? name), out Type[] own))
                foreach (Type t in own) Fill(go.AddComponent(t));
            if (ownType) blank = go.GetComponent(type);
            if (EngineHost.HiddenBlanks.Contains(type)) go.SetActive(false);
            go.loading = false;
            return blank;
        }

        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // The engine's own components keep their values too (a collider's size, a body's mass),
            // each copy with its own collections.
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields are copied whether or not they are serialized. Unity's
                    // Instantiate copies only serialized fields, so other private fields keep the
                    // values the new object's initializers give. Readonly fields of engine types
                    // are skipped here and keep the copy's own fresh instance.
                    if (field.IsInitOnly && t.Assembly == typeof(Component).Assembly) continue;
                    object value = field.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        // Arrays of objects within the copy point at the copy's objects.
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object item && map.TryGetValue(item, out Object mappedItem)) copy.SetValue(mappedItem, i);
                        value = copy;
                    }
                    field.SetValue(to, value);
                }
        }
    }

    internal interface IWaitable
    {
        bool Done { get; }
    }
}
