// Stand-in for the Unity engine's value types, components and static services (UnityEngine, .UI,
// .Playables, .SceneManagement): the vector math runs on System.Numerics; cameras project, nothing renders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, T, W, E, R }
    public enum CursorLockMode { None, Locked }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static float Distance(Vector2 a, Vector2 b) => N.Vector2.Distance(new(a.x, a.y), new(b.x, b.y));
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => ((N.Vector3)this).Length();
        public float sqrMagnitude => ((N.Vector3)this).LengthSquared();
        public Vector3 normalized => magnitude > 1e-5f ? N.Vector3.Normalize(this) : default;
        public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
        public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
        public static Vector3 operator -(Vector3 a) => -(N.Vector3)a;
        public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;
        public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a, b);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => N.Vector3.Lerp(a, b, Mathf.Clamp01(t));
        /// <summary>
        /// A zero vector normalizes to zero, so the angle comes out 90 here, where Unity returns 0.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to) =>
            Mathf.Acos(Mathf.Clamp(N.Vector3.Dot(from.normalized, to.normalized), -1, 1)) * Mathf.Rad2Deg;
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>Rotations as the engine composes them: Euler applies z, then x, then y; a * b applies b first.</summary>
    public struct Quaternion
    {
        public float x, y, z, w;
        public static implicit operator N.Quaternion(Quaternion q) => new(q.x, q.y, q.z, q.w);
        public static implicit operator Quaternion(N.Quaternion q) => new() { x = q.X, y = q.Y, z = q.Z, w = q.W };
        public static Quaternion identity => N.Quaternion.Identity;
        public static Quaternion Euler(Vector3 euler) =>
            N.Quaternion.CreateFromYawPitchRoll(euler.y * Mathf.Deg2Rad, euler.x * Mathf.Deg2Rad, euler.z * Mathf.Deg2Rad);
        public static Quaternion AngleAxis(float angle, Vector3 axis) => N.Quaternion.CreateFromAxisAngle(axis.normalized, angle * Mathf.Deg2Rad);
        public static Quaternion Inverse(Quaternion q) => N.Quaternion.Inverse(q);
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => N.Quaternion.Slerp(a, b, Mathf.Clamp01(t));
        public static Quaternion LookRotation(Vector3 forward) =>
            Euler(new(-Mathf.Asin(forward.normalized.y) * Mathf.Rad2Deg, Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0));
        public static Quaternion operator *(Quaternion a, Quaternion b) => (N.Quaternion)a * (N.Quaternion)b;
        public static Vector3 operator *(Quaternion q, Vector3 v) => N.Vector3.Transform(v, q);

        public Vector3 eulerAngles => new(
            Degrees(Mathf.Asin(Mathf.Clamp(2 * (w * x - y * z), -1, 1))),
            Degrees(Mathf.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
            Degrees(Mathf.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));

        private static float Degrees(float radians) => (radians * Mathf.Rad2Deg + 360) % 360;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        /// <summary>
        /// Math.Clamp throws when min is greater than max, where Unity's Mathf.Clamp returns a
        /// value without throwing.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Asin(float f) => MathF.Asin(f);
        public static float Acos(float f) => MathF.Acos(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Random
    {
        private static readonly System.Random Source = new();
        public static int Range(int minInclusive, int maxExclusive) => Source.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
    }

    /// <summary>What the current frame sees; the host sets it between frames.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> KeysDown = new();
        private static readonly Dictionary<string, float> Axes = new();
        private static bool _mouseDown;
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        /// <summary>
        /// Only button 0 can report a press here; other buttons never do, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
        /// <summary>
        /// An axis never set gives 0 here, where Unity throws for an axis not set up in the input
        /// manager.
        /// </summary>
        public static float GetAxis(string axisName) => Axes.GetValueOrDefault(axisName);
        public static void Press(KeyCode key) => KeysDown.Add(key);
        public static void SetAxis(string axisName, float value) => Axes[axisName] = value;

        public static void Click(Vector3 at)
        {
            mousePosition = at;
            _mouseDown = true;
        }

        internal static void EndFrame()
        {
            KeysDown.Clear();
            _mouseDown = false;
        }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    /// <summary>Kept in memory for the process.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> ints = new();
        public static int GetInt(string key, int defaultValue = 0) => ints.GetValueOrDefault(key, defaultValue);
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public class Shader : Object
    {
        /// <summary>Finds a shader file shipped beside the program by the name on its first line.</summary>
        public static Shader Find(string name) =>
            Directory.GetFiles(AppContext.BaseDirectory, "*.shader").Any(f => File.ReadLines(f).First().Trim() == $"Shader \"{name}\"")
                ? new Shader { name = name } : null;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new();
        public Material(Shader shader) => name = shader.name;
        public void SetColor(string propertyName, Color value) => _properties[propertyName] = value;
        public void SetFloat(string propertyName, float value) => _properties[propertyName] = value;
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; } = Array.Empty<Material>();
    }

    public class Mesh : Object
    {
        public List<string> blendShapeNames = new();
        public int blendShapeCount => blendShapeNames.Count;
        public int GetBlendShapeIndex(string blendShapeName) => blendShapeNames.IndexOf(blendShapeName);
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> _weights = new();
        public Mesh sharedMesh;
        public float GetBlendShapeWeight(int index) => _weights.GetValueOrDefault(index);
        public void SetBlendShapeWeight(int index, float value) => _weights[index] = value;
    }

    public class Collider : Behaviour { }
    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit { }

    public static class Physics
    {
        /// <summary>There are no physics colliders here: nothing is hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }
    }

    public static class LayerMask
    {
        private static readonly string[] BuiltIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// A name outside this array gives -1 here, even for a layer the project defines, which
        /// Unity maps to its index.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(BuiltIn, layerName);
    }

    /// <summary>A perspective camera looking along its forward (+z), with the screen's origin at the bottom left.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int pixelWidth = 1920, pixelHeight = 1080;
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        private float Focal => pixelHeight / 2f / MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new(pixelWidth / 2f + local.x * Focal / local.z, pixelHeight / 2f + local.y * Focal / local.z, local.z);
        }

        /// <summary>
        /// The ray starts at the camera's position here; Unity starts it on the near clip plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new()
        {
            origin = transform.position,
            direction = (transform.rotation * new Vector3((position.x - pixelWidth / 2f) / Focal, (position.y - pixelHeight / 2f) / Focal, 1)).normalized,
        };
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Holds the current state of each layer and the int parameters; a cross-fade switches at once.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, List<StateMachineBehaviour>> _behaviours = new();
        private readonly Dictionary<string, int> _integers = new();
        public readonly Dictionary<int, string> States = new();

        /// <summary>Host side: attaches a behaviour to a state, as the animator controller does.</summary>
        public void AddBehaviour(string stateName, StateMachineBehaviour behaviour) =>
            (_behaviours.TryGetValue(stateName, out var list) ? list : _behaviours[stateName] = new()).Add(behaviour);

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1)
        {
            layer = Math.Max(layer, 0);
            // The old state's exit and the new state's enter both run inside this call, exit
            // first; Unity calls them during its animator update, and across a transition the
            // enter comes before the exit.
            foreach (var behaviour in _behaviours.GetValueOrDefault(States.GetValueOrDefault(layer) ?? "") ?? new()) behaviour.OnStateExit(this, default, layer);
            // Any name becomes the state here; Unity warns and keeps the current state when the
            // layer has no state of that name.
            States[layer] = stateName;
            foreach (var behaviour in _behaviours.GetValueOrDefault(stateName) ?? new()) behaviour.OnStateEnter(this, default, layer);
        }

        public void SetInteger(string name, int value) => _integers[name] = value;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> Played = new();
        public void PlayOneShot(AudioClip clip) => Played.Add(clip);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float value;
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public int PlayCount;
        public void Play() => PlayCount++;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene _active;
        public static event Action<Scene> sceneLoaded;
        public static Scene GetActiveScene() => _active;

        /// <summary>Destroys every root object not kept on load, then lets the host build the new scene.</summary>
        public static void LoadScene(string sceneName)
        {
            // Objects are destroyed and sceneLoaded fires within this call; Unity's LoadScene
            // finishes on the next frame.
            foreach (var go in Engine.objects.Where(g => g.transform.parent is null && !g.kept).ToList()) go.DestroyTree();
            _active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(_active);
        }
    }
}
