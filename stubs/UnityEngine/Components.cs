// Stand-in for the Unity engine (not rebuilt): scene components and assets as plain state.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }
    public enum TextAlignment { Left, Center, Right }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

    public class Texture : Object { }
    public class Sprite : Object { }
    public class Mesh : Object { }
    public class Font : Object { }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
        public float range { get; set; } = 10;
        public LightShadows shadows { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1;
        public float offsetZ { get; set; }
        public bool richText { get; set; } = true;
        public float lineSpacing { get; set; } = 1;
        public float tabSize { get; set; } = 4;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; }
        public int sortingOrder { get; set; }
        public Rendering.LightProbeUsage lightProbeUsage { get; set; }
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    // Keeps every value set on it, by property name.
    public class Material : Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public bool enableInstancing { get; set; }
        public bool doubleSidedGI { get; set; }

        /// <summary>
        /// HasProperty is true only for a name set on this material through one of its setters,
        /// while Unity asks the material's shader, so a property that the shader declares but that
        /// was never set reads as missing here.
        /// </summary>
        public bool HasProperty(string name) => values.ContainsKey(name);
        /// <summary>
        /// Always returns defaultValue, whatever the tag or fallback flag, where Unity reads the
        /// tag from the material's shader.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue) => defaultValue;

        public void SetColor(string name, Color value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;
        public void SetTextureScale(string name, Vector2 value) => values[name + " scale"] = value;
        public void SetTextureOffset(string name, Vector2 value) => values[name + " offset"] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);

        public Color GetColor(string name) => get(name, new Color());
        public float GetFloat(string name) => get(name, 0f);
        public Vector4 GetVector(string name) => get(name, new Vector4());
        public Texture GetTexture(string name) => get<Texture>(name, null);
        public Vector2 GetTextureScale(string name) => get(name + " scale", new Vector2(1, 1));
        public Vector2 GetTextureOffset(string name) => get(name + " offset", new Vector2());
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

        /// <summary>
        /// A name set with one setter and read with a getter of another type fails on the cast
        /// rather than giving a default.
        /// </summary>
        private T get<T>(string name, T defaultValue) => values.TryGetValue(name, out object value) ? (T)value : defaultValue;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off, BlendProbes }
    public enum ReflectionProbeUsage { Off, BlendProbes }
    public enum UVChannelFlags { UV0 = 1, UV1 = 2, UV2 = 4, UV3 = 8 }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public TextAnchor alignment { get; set; }
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public float lineSpacing { get; set; } = 1;
        public bool supportRichText { get; set; } = true;
        public bool alignByGeometry { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
    }

    public class Image : Behaviour
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public Sprite sprite { get; set; }
        public Material material { get; set; }
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public double time { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object { }
}
