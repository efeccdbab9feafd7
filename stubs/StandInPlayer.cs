/*
 * The stand-in Unity engine's own player loop, which a host (the example or a test) drives in place
 * of the engine. Start clears every object and the engine's state, resets the clock and runs the
 * [RuntimeInitializeOnLoadMethod] methods, as play mode starts. Frame advances the clock one step,
 * sends Update and then LateUpdate to every active and enabled behaviour in order of creation, and
 * then destroys what Destroy marked. Pause sends OnApplicationPause; Quit sends OnApplicationQuit
 * and destroys every object.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Android;

namespace UnityStandIn
{
    public static class StandInPlayer
    {
        public static void Start()
        {
            foreach (var obj in Object.Live) obj.Destroyed = true;
            Object.Live.Clear();
            Object.PendingDestroy.Clear();
            Permission.Granted.Clear();
            Time.frameCount = 0;
            Application.isPlaying = true;
            var methods = System.AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.GetReferencedAssemblies().Any(name => name.Name == typeof(Object).Assembly.GetName().Name))
                .SelectMany(assembly => assembly.GetTypes())
                .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(method => method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)));
            foreach (var method in methods) method.Invoke(null, null);
        }

        public static void Frame()
        {
            Time.frameCount++;
            Send("Update");
            Send("LateUpdate");
            foreach (var obj in Object.PendingDestroy.ToArray()) Object.DestroyImmediate(obj);
            Object.PendingDestroy.Clear();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Pause(bool paused)
        {
            Send("OnApplicationPause", paused);
        }

        public static void Quit()
        {
            Send("OnApplicationQuit");
            foreach (var obj in Object.Live.ToArray()) Object.DestroyImmediate(obj);
            Object.PendingDestroy.Clear();
            Application.isPlaying = false;
        }

        private static void Send(string message, params object[] arguments)
        {
            foreach (var behaviour in Object.Live.OfType<Behaviour>().ToArray())
            {
                if (behaviour.Running) behaviour.Send(message, arguments);
            }
        }
    }
}
