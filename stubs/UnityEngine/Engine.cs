// Stand-in for Unity's engine services that the scripts call: time, input, camera, debug drawing,
// renderers, particles, the animator and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Unity gives unscaled real time here; this stub returns the game clock that Host.frame
        /// advances.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class Application
    {
        // A dedicated server runs in batch mode.
        public static bool isBatchMode { get { return Host.isServer && !Host.isClient; } }
    }

    public enum KeyCode
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Mouse0, Mouse1
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public class Camera : Behaviour
    {
        // The fixed screen that mouse positions are given on.
        public const int screenWidth = 800, screenHeight = 600;
        public float orthographicSize = 5;

        /// <summary>
        /// Unity returns the first enabled camera tagged MainCamera; this stub returns any camera,
        /// or null if there is none.
        /// </summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(); } }

        // An orthographic view centred on the camera: the screen's height spans twice the size.
        public Vector3 ScreenToWorldPoint(Vector3 screen) {
            float unitsPerPixel = 2 * orthographicSize / screenHeight;
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (screen.x - screenWidth / 2f) * unitsPerPixel, centre.y + (screen.y - screenHeight / 2f) * unitsPerPixel, centre.z + screen.z);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Duration is ignored and nothing is drawn: the line is only recorded in Host.lines.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) {
            Host.lines.Add(new Host.Line { start = start, end = end, color = color });
        }
        public static void LogWarning(object message) { Console.Error.WriteLine("warning: " + message); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) {
            Host.gizmoLines.Add(new Host.Line { start = from, end = to, color = color });
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour {}

    public struct AnimatorStateInfo {}

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {}

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute {}

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) {}
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) {}
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type requiredComponent;
        public RequireComponent(Type requiredComponent) { this.requiredComponent = requiredComponent; }
    }
}
