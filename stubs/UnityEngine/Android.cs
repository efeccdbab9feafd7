/*
 * Stand-in of the Unity engine's Android bridge. A Java class is the C# class whose full name is
 * the Java class name (see stubs/Java); its static methods and fields are reached by reflection,
 * and a missing class or member throws. Permission answers requests per the setting
 * ANDROID_CAMERA_PERMISSION: granted (when unset), denied or dontaskagain. A grant is remembered
 * until the stand-in loop starts again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// The Java object this reference stands for; null once disposed.
        /// </summary>
        internal object Instance;

        internal AndroidJavaObject(object instance)
        {
            Instance = instance;
        }

        public void Dispose()
        {
            Instance = null;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly Type _class;

        public AndroidJavaClass(string className) : base(null)
        {
            _class = AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(className)).FirstOrDefault(type => type != null)
                ?? throw new TypeLoadException("Java class not found: " + className);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)Invoke(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        /// <summary>
        /// An object field read as AndroidJavaObject comes back as a new reference to it.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            var field = _class.GetField(fieldName, BindingFlags.Public | BindingFlags.Static)
                ?? throw new MissingFieldException(_class.FullName, fieldName);
            object value = field.GetValue(null);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value) : (T)value;
        }

        /// <summary>
        /// AndroidJavaObject arguments reach Java as the objects they refer to.
        /// </summary>
        private object Invoke(string methodName, object[] args)
        {
            var method = _class.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static)
                ?? throw new MissingMethodException(_class.FullName, methodName);
            var javaArgs = args.Select(arg => arg is AndroidJavaObject reference ? reference.Instance : arg).ToArray();
            return method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, javaArgs, null);
        }
    }
}

namespace UnityEngine.Android
{
    public class PermissionCallbacks
    {
        public event Action<string> PermissionGranted;
        public event Action<string> PermissionDenied;
        public event Action<string> PermissionDeniedAndDontAskAgain;

        internal void Answer(string permission, string answer)
        {
            switch (answer)
            {
                case "granted": PermissionGranted?.Invoke(permission); break;
                case "denied": PermissionDenied?.Invoke(permission); break;
                case "dontaskagain": PermissionDeniedAndDontAskAgain?.Invoke(permission); break;
                default: throw new InvalidOperationException("ANDROID_CAMERA_PERMISSION must be granted, denied or dontaskagain, not " + answer);
            }
        }
    }

    public static class Permission
    {
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        public static bool HasUserAuthorizedPermission(string permission)
        {
            return Granted.Contains(permission);
        }

        /// <summary>
        /// The user's answer comes at once, through the event that matches it.
        /// </summary>
        public static void RequestUserPermission(string permission, PermissionCallbacks callbacks)
        {
            string answer = Environment.GetEnvironmentVariable("ANDROID_CAMERA_PERMISSION") ?? "granted";
            if (answer == "granted") Granted.Add(permission);
            callbacks?.Answer(permission, answer);
        }
    }
}
