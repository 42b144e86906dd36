// Stand-in for Unity's engine (UnityEngine), not Unity itself: what is shown and heard. Nothing is
// drawn: renderers, labels and UI parts hold their values; an AudioSource writes a line naming its clip.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        internal Renderer owner;
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        Material _material;

        /// <summary>As in Unity, reading it gives this renderer a material of its own, copying one that it
        /// shares with the original it was cloned from.</summary>
        public Material material
        {
            get
            {
                if (_material?.owner != this) _material = new Material { color = _material?.color ?? Color.white, owner = this };
                return _material;
            }
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class Sprite : Object { }

    public class AnimationCurve { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    /// <summary>A blank placeholder: a name and a length, no samples.</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake;
        public float volume = 1;
        float end = float.NegativeInfinity;

        public bool isPlaying => Time.time < end;

        public void Play()
        {
            end = Time.time + clip.length;
            Console.WriteLine($"[sound] {clip.name}");
        }
    }

    /// <summary>The editor draws these; here they draw nothing.</summary>
    public static class Debug
    {
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Scrollbar : Behaviour
    {
        public float value;
    }
}
