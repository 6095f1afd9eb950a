// Stand-in for the Unity engine (namespace UnityEngine), not the engine: only the members that the
// project's scripts call, plus the engine's own part that they rest on: components added to a
// GameObject (Awake), a frame step (Engine.Frame) that calls Start and Update and runs coroutines in
// scaled game time, and Destroy. SystemInfo and Application read this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        // As the engine's objects do, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return this == other as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Calls OnDestroy on the object's components, stops their coroutines and takes the object out
        /// of the scene; from then on it and its components compare equal to null.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            if (obj == null)
                return;
            foreach (Component c in obj.components.ToArray())
            {
                Engine.Send(c, "OnDestroy");
                if (c is MonoBehaviour mb)
                    mb.routines.Clear();
                c.destroyed = true;
            }
            obj.destroyed = true;
            Engine.objects.Remove(obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            Engine.Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Camera : Behaviour
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal class Routine
        {
            public IEnumerator body;
            public float resumeAt;
            public int frame;
        }

        internal bool started;
        internal readonly List<Routine> routines = new List<Routine>();

        /// <summary>Runs the routine up to its first yield; Engine.Frame resumes it.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Routine r = new Routine { body = routine };
            routines.Add(r);
            Resume(r);
        }

        internal void Resume(Routine r)
        {
            if (!r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            WaitForSeconds wait = r.body.Current as WaitForSeconds;
            r.resumeAt = Time.time + (wait == null ? 0 : wait.seconds);
            r.frame = Engine.frameCount;
        }
    }

    /// <summary>Not an engine class: the stand-in's player loop, which the start drives.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        public static int frameCount;

        /// <summary>
        /// One frame of deltaTime real seconds: game time advances by deltaTime * Time.timeScale, then
        /// each active object's behaviours get Start (first frame only) and Update, then the coroutines
        /// whose wait is over resume.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
                if (mb != null)
                    Send(mb, "Update");
            }
            foreach (MonoBehaviour mb in Behaviours())
                foreach (MonoBehaviour.Routine r in mb.routines.ToArray())
                    if (mb != null && r.frame < frameCount && r.resumeAt <= Time.time)
                        mb.Resume(r);
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                if (go.activeSelf)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb)
                            list.Add(mb);
            return list;
        }

        internal static void Send(object target, string message)
        {
            MethodInfo m = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (m != null)
                m.Invoke(target, null);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time;
        public static float deltaTime;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        LinuxPlayer,
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get
            {
                return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
                    : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop,
    }

    public static class SystemInfo
    {
        static string Read(string path, string otherwise)
        {
            return File.Exists(path) ? File.ReadAllText(path).Trim() : otherwise;
        }

        public static string deviceModel { get { return Read("/sys/class/dmi/id/product_name", RuntimeInformation.OSArchitecture + " PC"); } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        // The same from run to run on this machine.
        public static string deviceUniqueIdentifier { get { return Read("/etc/machine-id", Environment.MachineName); } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
    }
}
