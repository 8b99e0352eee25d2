// Stand-ins for plug-ins that this machine cannot have: HOTween's path (HOPath), 2D Toolkit (tk2dCamera, tk2dTextMesh,
// tk2dSprite), NGUI's UILabel, and JsonFx, which hands on to System.Text.Json. No rendering: text and sprite names are kept.
using System.Text.Json;
using UnityEngine;

namespace Holoville.HOTween.Path
{
    public class HOPath : MonoBehaviour
    {
        public Vector3[] Points;
    }
}

namespace JsonFx.Json
{
    public static class JsonReader
    {
        public static T Deserialize<T>(string json) => JsonSerializer.Deserialize<T>(json, JsonWriter.options);
    }

    public static class JsonWriter
    {
        internal static readonly JsonSerializerOptions options = new() { IncludeFields = true };
        public static string Serialize(object value) => JsonSerializer.Serialize(value, value.GetType(), options);
    }
}

public class tk2dCamera : MonoBehaviour { }

public class tk2dTextMesh : MonoBehaviour
{
    public string text;
}

public class tk2dSprite : MonoBehaviour
{
    public string spriteName;
    public void SetSprite(string name) => spriteName = name;
}

public class UILabel : MonoBehaviour
{
    public string text;
}
