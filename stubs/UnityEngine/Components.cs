// Stand-in for Unity's built-in components (camera, audio, sprites, particles, lines, 2D physics
// bodies and colliders), the UI components and SceneManager. They keep the state the project sets
// for the host to read; nothing is drawn or played and no physics is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking down z; the aspect follows the Screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>
        /// Here z comes back unchanged and the camera's rotation is ignored. Unity reads z as the
        /// distance from the camera, so with the camera at z -10, a z of 10 gives world z 0 in
        /// Unity but 10 here.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(
                center.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
                center.y + (position.y - 0.5f) * 2f * orthographicSize,
                position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying turns true and stays true, as this stub has no Stop and no clip length; in
        /// Unity it turns false once the clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class Animator : Behaviour
    {
        public string currentState { get; private set; }

        public void Play(string stateName)
        {
            currentState = stateName;
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class LineRenderer : Component
    {
        private Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPositions(Vector3[] newPositions)
        {
            Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class PolygonCollider2D : Collider2D
    {
        private readonly List<Vector2[]> paths = new List<Vector2[]> { null };

        public void SetPath(int index, Vector2[] points)
        {
            paths[index] = points;
        }

        public Vector2[] GetPath(int index)
        {
            return paths[index];
        }
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    /// <summary>AddForce and AddTorque change the velocities (mass 1); nothing moves by itself.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public bool isKinematic;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
        }

        public void AddTorque(float torque)
        {
            angularVelocity += torque;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collision2D(Collider2D other, Vector2 normal)
        {
            collider = other;
            contacts = new[] { new ContactPoint2D { normal = normal } };
        }

        public Collider2D collider { get; private set; }
        public ContactPoint2D[] contacts { get; private set; }
    }

    public static class Physics2D
    {
        private static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add((collider1, collider2));
            }
            else
            {
                ignored.Remove((collider1, collider2));
                ignored.Remove((collider2, collider1));
            }
        }

        internal static bool IsIgnored(Collider2D a, Collider2D b)
        {
            return ignored.Contains((a, b)) || ignored.Contains((b, a));
        }

        internal static void Clear()
        {
            ignored.Clear();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Setting value calls the listeners the scene wired to onValueChanged.</summary>
    public class Slider : Behaviour
    {
        public class SliderEvent
        {
            private readonly List<Action<float>> listeners = new List<Action<float>>();

            public void AddListener(Action<float> listener)
            {
                listeners.Add(listener);
            }

            internal void Invoke(float value)
            {
                foreach (Action<float> listener in listeners.ToList())
                {
                    listener(value);
                }
            }
        }

        private float _value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return _value; }
            set
            {
                // The value is neither clamped nor rounded here, while Unity keeps a slider's
                // value between its minValue and maxValue.
                if (_value == value)
                {
                    return;
                }
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
            // The path is always built under Assets/Scenes from the name, while Unity reports
            // where the scene asset really lies.
            path = "Assets/Scenes/" + name + ".unity";
        }

        public string name { get; private set; }
        public int buildIndex { get; private set; }
        public string path { get; private set; }

        public bool IsValid()
        {
            return name != null;
        }
    }

    /// <summary>One scene at a time, the one the host loaded.</summary>
    public static class SceneManager
    {
        internal static Scene active;
        internal static int sceneCountInBuildSettings;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount
        {
            get { return active.IsValid() ? 1 : 0; }
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static Scene GetSceneAt(int index)
        {
            // The index is ignored and the active scene comes back for any number, while Unity
            // returns the scene at that index and rejects one out of range.
            return active;
        }

        internal static void RaiseUnloaded(Scene scene)
        {
            sceneUnloaded?.Invoke(scene);
        }

        internal static void RaiseLoaded(Scene old, Scene scene)
        {
            activeSceneChanged?.Invoke(old, scene);
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}
