// Engine stand-in (plain): assets are blank placeholders; renderers, Animator and particles store what
// is set and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are dropped and only the texture is kept, whereas Unity's sprite
        /// keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture };
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public enum TextureFormat
    {
        RGB24,
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>Takes the size from a PNG header; the pixels are not decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length < 24) return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// The id is the name's string hash, so two names can share an id, while Unity's ids are
        /// distinct for each name.
        /// </summary>
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> _floats = new();
        public void SetFloat(int id, float value) => _floats[id] = value;
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<int, float> _floats = new();
        public void SetFloat(int id, float value) => _floats[id] = value;
    }

    /// <summary>A text asset; the host sets its text.</summary>
    public class TextAsset : Object
    {
        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; set; } = "";
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Renderer : Component
    {
        private MaterialPropertyBlock _block;
        public Material material { get; set; } = new();
        public int sortingOrder { get; set; }
        public void SetPropertyBlock(MaterialPropertyBlock block) => _block = block;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public string sortingLayerName { get; set; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _params = new();
        /// <summary>Triggers set so far (stand-in only).</summary>
        public readonly List<string> Triggers = new();

        public float speed { get; set; } = 1f;
        public static int StringToHash(string name) => name.GetHashCode();
        public void SetBool(string name, bool value) => _params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => _params[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => _params.TryGetValue(id, out var v) && (bool)v;
        public void SetFloat(string name, float value) => _params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _params[id] = value;

        public void SetTrigger(string name) => Triggers.Add(name);
        public void SetTrigger(int id) => Triggers.Add(id.ToString());
        /// <summary>
        /// Unity switches the animator's state here; this stub only adds the state name to
        /// Triggers, in the same list as real triggers.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Triggers.Add(stateName);
        public void CrossFade(string stateName, float duration) => Triggers.Add(stateName);
        public void CrossFadeInFixedTime(string stateName, float duration) => Triggers.Add(stateName);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
    }
}
