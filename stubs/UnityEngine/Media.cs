// Stand-in for the Unity engine's sound, light and rendering devices: plain but observable. Sounds
// print a line as they start; cameras, lights, renderers and materials keep what is set on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's media classes without output devices: AudioSource measures playing time
    /// against Time.unscaledTime, while Renderer and Material keep set values in dictionaries keyed
    /// by Shader.PropertyToID.
    /// </summary>
    public enum AudioRolloffMode
    {
        Logarithmic
    }

    public class AudioClip : Object
    {
        /// <summary>Seconds.</summary>
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private float playStart;
        private bool playing;

        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public AudioClip clip { get; set; }

        /// <summary>
        /// Unity's pitch changes how long a clip plays, but this stub ignores pitch and measures
        /// only clip.length seconds of unscaled time.
        /// </summary>
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime < playStart + clip.length);

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            playing = true;
            playStart = Time.unscaledTime;
            Console.WriteLine($"[sound] {name} plays {clip.name}" + (loop ? " (loop)" : ""));
        }

        public void Stop() => playing = false;

        /// <summary>
        /// volumeScale is ignored here, and the one-shot does not change playing or playStart.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            if (oneShot != null)
            {
                Console.WriteLine($"[sound] {name} plays {oneShot.name}");
            }
        }

        public static void PlayClipAtPoint(AudioClip oneShot, Vector3 position, float volume = 1f)
        {
            if (oneShot != null)
            {
                Console.WriteLine($"[sound] {oneShot.name} plays at {position}");
            }
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
            .SelectMany(o => o.components).OfType<Camera>().FirstOrDefault(c => c.enabled);
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f);
        public float intensity { get; set; } = 1f;
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public void SetColor(int nameID, Color value) => colors[nameID] = value;

        internal void CopyTo(MaterialPropertyBlock to)
        {
            to.colors.Clear();
            foreach (KeyValuePair<int, Color> pair in colors)
            {
                to.colors[pair.Key] = pair.Value;
            }
        }
    }

    public class Renderer : Component
    {
        private readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public void GetPropertyBlock(MaterialPropertyBlock properties) => block.CopyTo(properties);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(block);
    }

    public class Shader : Object
    {
        private static readonly List<string> PropertyNames = new List<string>();

        public static int PropertyToID(string name)
        {
            if (!PropertyNames.Contains(name))
            {
                PropertyNames.Add(name);
            }
            // IDs are indices in order of first request, so the first property name gets 0, the
            // next new name gets 1, and so on.
            return PropertyNames.IndexOf(name);
        }

        /// <summary>Finds a *.shader file beside the program whose Shader "NAME" line names it.</summary>
        public static Shader Find(string name)
        {
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.shader"))
            {
                Match match = Regex.Match(File.ReadAllText(file), "^\\s*Shader\\s+\"([^\"]+)\"", RegexOptions.Multiline);
                if (match.Success && match.Groups[1].Value == name)
                {
                    return new Shader { name = name };
                }
            }
            return null;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader.name;
        }

        public Shader shader { get; }

        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
        public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => values[nameID] = value;
        public void SetVector(int nameID, Vector4 value) => values[nameID] = value;
        public float GetFloat(string name) => values.TryGetValue(Shader.PropertyToID(name), out object v) ? (float)v : 0f;
        public Vector4 GetVector(string name) => values.TryGetValue(Shader.PropertyToID(name), out object v) ? (Vector4)v : default;
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    /// <summary>Editor drawing only: nothing to draw here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
