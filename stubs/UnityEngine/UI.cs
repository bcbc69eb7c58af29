// Stand-in for Unity's UI, assertions and scene manager: only what the scripts call.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.black;
    }

    public class VerticalLayoutGroup : Behaviour {}
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message) : base(message) {}
    }

    // A failed assertion throws.
    public static class Assert
    {
        public static void IsTrue(bool condition) {
            if (!condition) { throw new AssertionException("Value was False"); }
        }

        public static void IsNotNull(object value, string message = "Value was Null") {
            if (value == null || (value is Object o && o == null)) { throw new AssertionException(message); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // One scene is loaded at a time.
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Host.sceneName(Host.activeScene) }; }
    }
}
