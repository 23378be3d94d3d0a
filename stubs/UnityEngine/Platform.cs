// Stand-in for the device and settings classes (SystemInfo, QualitySettings, RenderSettings,
// LightmapSettings, LightmapData) and the Android bridge (AndroidJavaObject, AndroidJavaClass).
// Plain: they hold what they are given. The bridge answers each call, field read included, from the
// handlers the host registers by name in AndroidJavaObject.Handlers (the host plays the activity);
// an unknown name is logged once a call and answers default(T), except that a field of Java object
// type answers a blank object whose calls go through the same handlers. Written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Stand-in Android device";
    }

    public static class QualitySettings
    {
        public static float shadowDistance { get; set; } = 150f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public class AndroidJavaObject
    {
        /// <summary>The host's answers, by method or field name; each gets the call's arguments.</summary>
        public static readonly Dictionary<string, Func<object[], object>> Handlers = new Dictionary<string, Func<object[], object>>();

        readonly string javaName;

        public AndroidJavaObject(string className, params object[] args) { javaName = className; }

        public void Call(string methodName, params object[] args) { Answer<object>(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, new object[0]); }

        T Answer<T>(string name, object[] args)
        {
            Func<object[], object> handler;
            if (Handlers.TryGetValue(name, out handler))
            {
                object result = handler(args);
                if (result == null) return default(T);
                if (result is T) return (T)result;
                return (T)Convert.ChangeType(result, typeof(T));
            }
            Debug.Log("Android bridge: no handler for " + javaName + "." + name);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(javaName + "." + name);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
