// Stand-in for Unity's rendering, animation and audio components: not the real engine. They keep
// the state the game's scripts set and read; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        [NonSerialized] Mesh own;
        public Mesh mesh => own ?? (own = new Mesh());
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        /// <summary>
        /// The getter returns the reference that was set, which is null until set. Unity's material
        /// getter instead makes and returns a copy for this renderer.
        /// </summary>
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        [NonSerialized] Vector3[] positions = new Vector3[0];
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
    }

    public class Camera : Behaviour
    {
        const float orthographicSize = 5;
        /// <summary>The camera tagged MainCamera.</summary>
        public static Camera main => Host.SceneObjects().Where(g => g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>An orthographic view of a 1280 x 720 screen.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = orthographicSize / 360f;
            return transform.position + new Vector3((position.x - 640) * unit, (position.y - 360) * unit, position.z);
        }
    }

    /// <summary>A controller: the rule from an animator's parameters to its state, and what entering a state does.</summary>
    public class RuntimeAnimatorController : Object
    {
        public Func<Animator, string> state;
        public Action<Animator, string> onEnter;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => name == "Base Layer." + state;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, float> values = new Dictionary<string, float>();
        [NonSerialized] string current;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void SetBool(string name, bool value) => values[name] = value ? 1 : 0;
        public void SetFloat(string name, float value) => values[name] = value;
        public bool GetBool(string name) => GetFloat(name) != 0;
        public float GetFloat(string name) => values.TryGetValue(name, out float v) ? v : 0;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null) Evaluate();
            return new AnimatorStateInfo { state = current };
        }

        internal void Evaluate()
        {
            string next = runtimeAnimatorController?.state(this) ?? "";
            if (next == current) return;
            current = next;
            runtimeAnimatorController?.onEnter?.Invoke(this, next);
        }
    }

    /// <summary>Legacy animation: records the clip last played.</summary>
    public class Animation : Behaviour
    {
        string clip;
        /// <summary>
        /// Always returns true, even for an unknown name. Unity returns false when the clip is not
        /// found.
        /// </summary>
        public bool Play(string animation) { clip = animation; return true; }
        public bool IsPlaying(string name) => clip == name;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause. In Unity it turns false when a clip that does
        /// not loop reaches its end.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }
}
