// Stand-in for UnityEngine's asset and media types (not Unity's code): Sprite, Texture, Texture2D,
// AudioSource (no sound), Animator (records what it is told), Camera. Nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public byte[] data;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Keeps the bytes; reads the size of a PNG (the only format whose header is read).
        public bool LoadImage(byte[] bytes)
        {
            data = bytes;
            if (Sprite.PngSize(bytes, out int w, out int h)) { width = w; height = h; }
            // Any non-empty bytes count as loaded here; Unity returns false for data it cannot
            // decode as PNG or JPG.
            return bytes != null && bytes.Length > 0;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// Holds the normalized pivot given to Create; Unity's pivot is in pixels, so 0.5,0.5 on a
        /// 100-pixel square reads 50,50.
        /// </summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };

        internal static Sprite FromFile(string path)
        {
            var bytes = System.IO.File.ReadAllBytes(path);
            if (!PngSize(bytes, out int w, out int h)) { w = 100; h = 100; }
            var tex = new Texture2D(w, h) { data = bytes, name = System.IO.Path.GetFileNameWithoutExtension(path) };
            var s = Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
            s.name = tex.name;
            return s;
        }

        internal static bool PngSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b == null || b.Length < 24 || b[0] != 0x89 || b[1] != (byte)'P' || b[2] != (byte)'N' || b[3] != (byte)'G')
                return false;
            w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
            h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    // Records parameters and the last state it was told to play; there are no animations to run.
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public readonly List<string> triggers = new List<string>();
        public string lastPlayed;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetTrigger(string name) => triggers.Add(name);
        public void Play(string stateName) => lastPlayed = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => lastPlayed = stateName;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        static Camera fallback;

        // The scene's active camera tagged MainCamera (else its first camera); without one, a camera
        // kept outside the scene, centred at the origin.
        public static Camera main
        {
            get
            {
                var all = FindObjectsOfType<Camera>();
                foreach (var c in all)
                    if (c.CompareTag("MainCamera") && c.enabled) return c;
                // Unity gives null here rather than an untagged camera or a new one.
                if (all.Length > 0) return all[0];
                if (fallback == null) fallback = Engine.NewPrefab("Main Camera").AddComponent<Camera>();
                return fallback;
            }
        }

        /// <summary>
        /// Every camera maps as orthographic and unrotated; Unity projects perspective cameras by
        /// field of view.
        /// </summary>
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel,
                c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f,
                (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }
}
