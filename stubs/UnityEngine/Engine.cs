// A stand-in for the Unity engine, written for this game: the host-side part of the editor's play
// mode, which the start drives. Unity has no such class; every host-side member is here.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// One frame, with one fixed step, lasts this long.
        /// </summary>
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<(MonoBehaviour behaviour, string method, float due)> _invokes = new List<(MonoBehaviour, string, float)>();
        private static float _time;

        /// <summary>
        /// Set by Debug.Break: no further frame runs.
        /// </summary>
        public static bool Paused { get; internal set; }

        /// <summary>
        /// Raised for each sound played: the source, the clip and the volume.
        /// </summary>
        public static event Action<AudioSource, AudioClip, float> SoundPlayed;

        internal static void Played(AudioSource source, AudioClip clip, float volume) => SoundPlayed?.Invoke(source, clip, volume);

        /// <summary>
        /// Starts a new, empty scene; the objects of the old one are destroyed, statics stay.
        /// </summary>
        public static void NewScene()
        {
            foreach (GameObject o in _objects)
            {
                o._destroyed = true;
            }
            _objects.Clear();
            _invokes.Clear();
            Physics2D.ClearContacts();
            Input._held.Clear();
            Input._pressed.Clear();
            Input._mouseHeld = Input._mouseDown = Input._mouseUp = false;
            Input.mousePosition = new Vector3(0f, 0f, 0f);
            Input.mouseScrollDelta = Vector2.zero;
            Paused = false;
        }

        /// <summary>
        /// An object of the scene, inactive ones included, by a path such as "Fairy/Quest1/Tracker".
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/', 2);
            GameObject root = _objects.Find(o => o.transform.parent == null && o.name == parts[0]);
            return parts.Length == 1 || root == null ? root : root.transform.Find(parts[1])?.gameObject;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && Input._held.Add(key))
            {
                Input._pressed.Add(key);
            }
            else if (!down)
            {
                Input._held.Remove(key);
            }
        }

        public static void SetMouseButton(bool down)
        {
            if (down != Input._mouseHeld)
            {
                Input._mouseHeld = down;
                Input._mouseDown |= down;
                Input._mouseUp |= !down;
            }
        }

        public static void SetMousePosition(float x, float y) => Input.mousePosition = new Vector3(x, y, 0f);

        /// <summary>
        /// Turns the wheel for the next frame.
        /// </summary>
        public static void Scroll(float delta) => Input.mouseScrollDelta = new Vector2(0f, delta);

        /// <summary>
        /// One frame in Unity's order: Awake, Start, FixedUpdate, the physics step, Update, due
        /// Invoke calls, LateUpdate.
        /// </summary>
        public static void RunFrame()
        {
            if (Paused)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in Behaviours(false))
            {
                if (!behaviour._awake)
                {
                    behaviour._awake = true;
                    Call(behaviour, "Awake");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours(true))
            {
                if (!behaviour._started)
                {
                    behaviour._started = true;
                    Call(behaviour, "Start");
                }
            }
            CallAll("FixedUpdate");
            Physics2D.Step();
            CallAll("Update");
            foreach ((MonoBehaviour behaviour, string method, float due) invoke in _invokes.ToArray())
            {
                if (invoke.due <= _time + FrameTime / 2f && invoke.behaviour)
                {
                    _invokes.Remove(invoke);
                    Call(invoke.behaviour, invoke.method);
                }
            }
            CallAll("LateUpdate");
            Input._pressed.Clear();
            Input._mouseDown = Input._mouseUp = false;
            Input.mouseScrollDelta = Vector2.zero;
            _time += FrameTime;
        }

        internal static void Schedule(MonoBehaviour behaviour, string method, float delay) => _invokes.Add((behaviour, method, _time + delay));

        /// <summary>
        /// Sends a message to every script on the object, as Unity does for physics messages.
        /// </summary>
        internal static void Send(GameObject target, string method, object argument)
        {
            foreach (Component component in target._components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour)
                {
                    Call(behaviour, method, argument);
                }
            }
        }

        private static void CallAll(string method)
        {
            foreach (MonoBehaviour behaviour in Behaviours(true))
            {
                if (behaviour._started)
                {
                    Call(behaviour, method);
                }
            }
        }

        /// <summary>
        /// The scripts on active objects; only those awake and enabled when asked.
        /// </summary>
        private static List<MonoBehaviour> Behaviours(bool awakeAndEnabled)
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject o in _objects.ToArray())
            {
                foreach (Component component in o._components)
                {
                    if (component is MonoBehaviour behaviour && o.activeInHierarchy && (!awakeAndEnabled || (behaviour._awake && behaviour.enabled)))
                    {
                        behaviours.Add(behaviour);
                    }
                }
            }
            return behaviours;
        }

        private static void Call(MonoBehaviour behaviour, string method, params object[] arguments)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null && info.GetParameters().Length == arguments.Length && behaviour.gameObject.activeInHierarchy)
            {
                try
                {
                    info.Invoke(behaviour, arguments);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }
}
