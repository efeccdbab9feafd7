/*
 * Stand-in of the Unity engine's static services and attributes: Time and Application (driven by
 * UnityStandIn.StandInPlayer), Debug, GL, SystemInfo, JsonUtility and the attributes the project
 * uses. Settings: UNITY_GRAPHICS_API names the GraphicsDeviceType (OpenGLES3 when unset).
 */
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame of the stand-in loop lasts FrameStep seconds of its clock.
        /// </summary>
        public const double FrameStep = 1.0 / 30;

        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)(frameCount * FrameStep);
        public static float unscaledTime => realtimeSinceStartup;
    }

    public enum UserAuthorization
    {
        WebCam,
    }

    /// <summary>
    /// The stand-in's operations are complete when they are returned, so a handler runs as soon as
    /// it is added.
    /// </summary>
    public class AsyncOperation
    {
        public event Action<AsyncOperation> completed
        {
            add => value?.Invoke(this);
            remove { }
        }
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }

        /// <summary>
        /// The stand-in device has no webcam, so its use is never authorised.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            return false;
        }

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            return new AsyncOperation();
        }
    }

    public static class Debug
    {
        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }

    public static class GL
    {
        /// <summary>
        /// Calls the native render-event function at once, on the calling thread.
        /// </summary>
        public static unsafe void IssuePluginEvent(IntPtr callback, int eventID)
        {
            ((delegate* unmanaged[Cdecl]<int, void>)callback)(eventID);
        }
    }

    public static class SystemInfo
    {
        public static GraphicsDeviceType graphicsDeviceType =>
            Enum.Parse<GraphicsDeviceType>(Environment.GetEnvironmentVariable("UNITY_GRAPHICS_API") ?? nameof(GraphicsDeviceType.OpenGLES3));
    }

    /// <summary>
    /// Reads the public fields of serializable classes, nested and in arrays; properties are not
    /// read.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { KeepFieldsOnly } },
        };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }

        private static void KeepFieldsOnly(JsonTypeInfo type)
        {
            if (type.Kind != JsonTypeInfoKind.Object) return;
            for (int i = type.Properties.Count - 1; i >= 0; i--)
            {
                if (type.Properties[i].AttributeProvider is not FieldInfo) type.Properties.RemoveAt(i);
            }
        }
    }

    public enum RuntimeInitializeLoadType
    {
        SubsystemRegistration,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class InspectorNameAttribute : Attribute
    {
        public readonly string displayName;

        public InspectorNameAttribute(string displayName)
        {
            this.displayName = displayName;
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public readonly string oldName;

        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Null,
        OpenGLES3,
        Metal,
        OpenGLCore,
        Vulkan,
    }
}
