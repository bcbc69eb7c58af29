// Stand-in for Unity's player loop, where Unity has no API: the host (the example or a test) runs
// frames, loads scenes, presses keys, sets the network role and reads the lines drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;

namespace UnityEngine
{
    public static class Host
    {
        public struct Line
        {
            public Vector3 start, end;
            public Color color;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int deferAwake;
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int activeScene = -1;
        static string pendingScene;
        static bool inFrame;

        // Debug.DrawLine and Gizmos.DrawLine, in the order drawn.
        public static readonly List<Line> lines = new List<Line>();
        public static readonly List<Line> gizmoLines = new List<Line>();

        // The process's network role: dedicated server, client, or both.
        public static bool isServer, isClient;
        public static int numPlayers;

        public static void reset() {
            objects.ForEach(go => { go.destroyed = true; go.components.ForEach(c => c.destroyed = true); });
            objects.Clear();
            pendingDestroy.Clear();
            scenes.Clear();
            activeScene = -1;
            pendingScene = null;
            lines.Clear();
            gizmoLines.Clear();
            isServer = isClient = false;
            numPlayers = 0;
            Time.time = Time.deltaTime = 0;
            Input.held.Clear();
            Input.down.Clear();
            Input.mousePosition = Vector3.zero;
            Input.mouseScrollDelta = Vector2.zero;
            NetworkTransport.bytesSent = 0;
            Random.InitState(0);
        }

        // A prefab: built outside the scene, so no script of it runs and no query finds it.
        public static GameObject prefab(string name, Transform parent = null) {
            var go = new GameObject(name) { prefab = parent == null };
            go.transform.setParentLocal(parent);
            return go;
        }

        // Sets serialized fields, given as name and value pairs, as a scene or prefab file would.
        public static T set<T>(T target, params object[] fieldsAndValues) where T : Object {
            for (int i = 0; i < fieldsAndValues.Length; i += 2) {
                Object.serializedFields(target.GetType()).First(f => f.Name == (string)fieldsAndValues[i]).SetValue(target, fieldsAndValues[i + 1]);
            }
            return target;
        }

        // Builds objects as a scene file would: every field is set before any Awake runs.
        public static void build(Action builder) {
            deferAwake++;
            try { builder(); } finally { deferAwake--; }
            objects.ToList().ForEach(go => go.awakeTree());
        }

        // The scenes in build order.
        public static void addScene(string name, Action builder) { scenes.Add((name, builder)); }

        internal static string sceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].name : ""; }

        // Destroys what isn't kept, builds the scene, then calls OnLevelWasLoaded(build index).
        // Asked for during a frame, it loads at the end of that frame.
        public static void load(string name) {
            if (inFrame) { pendingScene = name; return; }
            objects.Where(go => go.transform.parent == null && !go.keep && !go.isPrefab).ToList().ForEach(go => go.destroyNow());
            activeScene = scenes.FindIndex(s => s.name == name);
            build(scenes[activeScene].build);
            behaviours().ForEach(b => b.call("OnLevelWasLoaded", activeScene));
        }

        internal static IEnumerable<Component> find(Type type) {
            return objects.Where(go => go.inScene && go.activeInHierarchy).SelectMany(go => go.components)
                .Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToList();
        }

        static List<MonoBehaviour> behaviours() { return find(typeof(MonoBehaviour)).Cast<MonoBehaviour>().Where(b => b.awoken).ToList(); }

        // One frame: physics, then Start where due, then Update, then what was destroyed or loaded.
        public static void frame(float deltaTime = 1 / 60f) {
            inFrame = true;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            find(typeof(Rigidbody2D)).Cast<Rigidbody2D>().ToList().ForEach(rb => rb.step(deltaTime));
            List<MonoBehaviour> running = behaviours();
            foreach (MonoBehaviour b in running.Where(b => !b.started)) {
                if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) {
                    b.started = true;
                    b.call("Start");
                }
            }
            foreach (MonoBehaviour b in running) {
                if (b.started && b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) {
                    b.engineUpdate();
                    b.call("Update");
                }
            }
            while (pendingDestroy.Count > 0) {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                obj.destroyNow();
            }
            Input.down.Clear();
            Input.mouseScrollDelta = Vector2.zero;
            inFrame = false;
            if (pendingScene != null) {
                string name = pendingScene;
                pendingScene = null;
                load(name);
            }
        }

        public static void frames(int count, float deltaTime = 1 / 60f) {
            for (int i = 0; i < count; i++) { frame(deltaTime); }
        }

        // Quitting: OnApplicationQuit, then every object destroyed.
        public static void quit() {
            behaviours().ForEach(b => b.call("OnApplicationQuit"));
            objects.Where(go => go.transform.parent == null && !go.isPrefab).ToList().ForEach(go => go.destroyNow());
        }

        public static void drawGizmos() { behaviours().ForEach(b => b.call("OnDrawGizmos")); }

        // Keys go down for the next frame and stay held until released.
        public static void press(KeyCode key) {
            Input.held.Add(key);
            Input.down.Add(key);
        }
        public static void release(KeyCode key) { Input.held.Remove(key); }
        public static void moveMouse(Vector3 screenPosition) { Input.mousePosition = screenPosition; }
        public static void scroll(float delta) { Input.mouseScrollDelta = new Vector2(0, delta); }

        public static void setLocalPlayer(GameObject go, bool value) {
            NetworkIdentity identity = go.GetComponent<NetworkIdentity>();
            identity.localPlayer = identity.authority = value;
        }
        public static void setAuthority(GameObject go, bool value) { go.GetComponent<NetworkIdentity>().authority = value; }
    }
}
