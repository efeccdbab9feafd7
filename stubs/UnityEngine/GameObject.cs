/*
 * Stand-in of the Unity engine: GameObject and its components. Behaviours receive the engine's
 * messages, private methods of their own found by name: Awake when attached to an active
 * GameObject or when it is activated, OnDisable when it is deactivated, disabled or destroyed, and
 * OnDestroy. An exception thrown by a message is logged, as the engine does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            _components.Add(component);
            if (activeSelf) Awaken(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            foreach (var behaviour in _components.OfType<Behaviour>().ToArray())
            {
                if (value) Awaken(behaviour);
                else if (behaviour.Awoken && behaviour.enabled) behaviour.Send("OnDisable");
            }
        }

        private static void Awaken(Component component)
        {
            if (component is not Behaviour behaviour || behaviour.Awoken) return;
            behaviour.Awoken = true;
            behaviour.Send("Awake");
        }

        internal void Detach(Component component)
        {
            _components.Remove(component);
        }

        internal override void OnDestroyed()
        {
            foreach (var component in _components.ToArray()) DestroyImmediate(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal override void OnDestroyed()
        {
            gameObject.Detach(this);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool Awoken;

        public bool enabled
        {
            get => _enabled;
            set
            {
                bool wasActive = Running;
                _enabled = value;
                if (wasActive && !value) Send("OnDisable");
            }
        }

        public bool isActiveAndEnabled => !Destroyed && _enabled && gameObject.activeSelf;

        /// <summary>
        /// Awake, active and enabled: the behaviour receives the player loop's messages.
        /// </summary>
        internal bool Running => Awoken && isActiveAndEnabled;

        internal void Send(string message, params object[] arguments)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try { method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null); }
            catch (Exception exception) { Debug.LogException(exception); }
        }

        internal override void OnDestroyed()
        {
            if (Running) Send("OnDisable");
            if (Awoken) Send("OnDestroy");
            base.OnDestroyed();
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
