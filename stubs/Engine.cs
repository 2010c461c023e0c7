// A plain stand-in for the rest of UnityEngine that the game's scripts use (Unity is not rebuilt):
// time, keyboard input, the application, and rendering, sound and asset types kept as plain data,
// with no rendering and no sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1f;
    }

    public enum KeyCode
    {
        A, B, D, P, Q, S, W, UpArrow, DownArrow, RightArrow, LeftArrow,
    }

    /// <summary>
    /// The keys the host holds down this frame.
    /// </summary>
    public static class Input
    {
        private static HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();

        internal static void Hold(KeyCode[] keys)
        {
            _down = new HashSet<KeyCode>(keys.Except(_held));
            _held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static float GetAxisRaw(string axisName)
        {
            // In this stub, any axis name other than Horizontal reads the vertical keys, and only
            // WASD and the arrows count; Unity throws for an axis that is not set up.
            bool horizontal = axisName == "Horizontal";
            bool positive = horizontal ? GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) : GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow);
            bool negative = horizontal ? GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) : GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow);
            return (positive ? 1f : 0f) - (negative ? 1f : 0f);
        }
    }

    public static class Application
    {
        public static string dataPath
        {
            // This stub builds the path from the working directory; in a Unity player it is the
            // game's data folder beside the executable.
            get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets"); }
        }

        public static void Quit()
        {
            Host.quit = true;
        }
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// There is no renderer: this writes a blank one-pixel PNG as the placeholder.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(Path.GetFullPath(filename), new byte[]
            {
                137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 1, 0, 0, 0, 1, 8, 0, 0, 0, 0, 58, 126, 155, 85,
                0, 0, 0, 10, 73, 68, 65, 84, 120, 156, 99, 96, 0, 0, 0, 2, 0, 1, 72, 175, 164, 113, 0, 0, 0, 0, 73, 69, 78, 68, 174, 66, 96, 130,
            });
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return Array.Find(Object.FindObjectsOfType<Camera>(), c => c.enabled && c.CompareTag("MainCamera")); }
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public int sortingOrder;
        public Sprite sprite;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;

        public void Play(string stateName)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the end of the frame: every object not kept by DontDestroyOnLoad goes,
        /// then the host's builder for that name makes the scene.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Host.sceneToLoad = sceneName;
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action _listeners;

        public void AddListener(Action call)
        {
            _listeners += call;
        }

        public void Invoke()
        {
            _listeners?.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    public class RectTransform
    {
        public Vector2 anchorMax = new Vector2(1, 1);
    }

    public class Image : Component
    {
        public Color color = Color.white;
        /// <summary>
        /// Here each Image owns a separate RectTransform object, whereas in Unity rectTransform is
        /// the transform of the Image's own game object.
        /// </summary>
        public RectTransform rectTransform = new RectTransform();
    }

    public class Button : Component
    {
        public UnityEngine.Events.UnityEvent onClick = new UnityEngine.Events.UnityEvent();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";

        public void SetText(string text)
        {
            this.text = text;
        }
    }
}
