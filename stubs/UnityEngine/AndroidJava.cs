// Stand-in for the Unity engine (UnityEngine): the Java bridge (AndroidJavaClass/Object, AndroidJNI, jvalue).
// There is no Java VM here. The bridge answers as a plain device does to the calls the game makes: the running
// activity gives its package name (Application.identifier), the vibra proxy reports a vibrator (state 1: driven
// through JNI) whose vibrate/vibratePattern/stopVibrate are kept in Vibrator, and the game's alarm service keeps the
// notifications it schedules in AlarmService. Any other call does nothing and answers the type's default (null
// pointers).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    [StructLayout(LayoutKind.Explicit)]
    public struct jvalue
    {
        [FieldOffset(0)] public bool z;
        [FieldOffset(0)] public int i;
        [FieldOffset(0)] public long j;
        [FieldOffset(0)] public IntPtr l;
    }

    public class AndroidJavaObject : IDisposable
    {
        internal string className;

        public ReturnType Call<ReturnType>(string methodName, params object[] args) =>
            className == "android.app.Activity" && methodName == "getPackageName" ? (ReturnType)(object)Application.identifier : default;
        public void CallStatic(string methodName, params object[] args)
        {
            if (className == AlarmService.Class) AlarmService.Call(methodName, args);
        }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) =>
            className == AndroidJNI.VibraProxy && methodName == "getVibraState" ? (ReturnType)(object)1 : default;
        public FieldType GetStatic<FieldType>(string fieldName) =>
            className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? (FieldType)(object)new AndroidJavaObject { className = "android.app.Activity" } : default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { this.className = className.Replace('/', '.'); }
    }

    /// <summary>The device's vibrator as the vibra proxy drives it: the pattern it plays (off/on milliseconds) and the
    /// index it repeats from (-1: once), or a one-shot's length; all cleared when stopped.</summary>
    internal static class Vibrator
    {
        internal static int[] Pattern;
        internal static int RepeatFrom = -1;
        internal static int Millis;
    }

    /// <summary>The notifications the game's alarm service has scheduled on the device, by name: title, text, icon and
    /// delay in seconds. One scheduled again under its name replaces it.</summary>
    internal static class AlarmService
    {
        internal const string Class = "com.selsario.notifications.AlarmService";
        internal static readonly Dictionary<string, (string title, string text, string icon, long delay)> Scheduled =
            new Dictionary<string, (string, string, string, long)>();

        internal static void Call(string method, object[] args)
        {
            lock (Scheduled)
                if (method == "AddTimeoutNotification")
                    Scheduled[(string)args[0]] = ((string)args[1], (string)args[2], (string)args[3], (long)args[4]);
                else if (method == "RemoveNotification") Scheduled.Remove((string)args[0]);
                else if (method == "ClearAllTimeoutNotification") Scheduled.Clear();
        }
    }

    public static class AndroidJNI
    {
        internal const string VibraProxy = "com.selsario.vibra.Proxy";
        // Handles: a class is 1 + its index in classes, a method id is 1 + the index of the class's static method,
        // and the Java copies of strings and int[] arrays live until the call they are handed to returns.
        static readonly string[] classes = { VibraProxy, AlarmService.Class };
        static readonly string[][] methods =
            { new[] { "vibrate", "vibratePattern", "stopVibrate" }, new[] { "AddTimeoutNotification", "RemoveNotification" } };
        static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
        static int lastObject = 0;

        public static int AttachCurrentThread() => 0;
        public static IntPtr FindClass(string name) => (IntPtr)(Array.IndexOf(classes, name.Replace('/', '.')) + 1);
        public static IntPtr NewGlobalRef(IntPtr obj) => obj;
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) =>
            clazz == IntPtr.Zero ? IntPtr.Zero : (IntPtr)(Array.IndexOf(methods[(int)clazz - 1], name) + 1);
        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            if (clazz == IntPtr.Zero || methodID == IntPtr.Zero) return;
            var method = methods[(int)clazz - 1][(int)methodID - 1];
            if (classes[(int)clazz - 1] == AlarmService.Class)
            {
                AlarmService.Call(method, method == "RemoveNotification" ? new[] { Take(args[0].l) }
                    : new[] { Take(args[0].l), Take(args[1].l), Take(args[2].l), Take(args[3].l), args[4].j });
                return;
            }
            Vibrator.Pattern = method == "vibratePattern" ? (int[])Take(args[1].l) : null;
            Vibrator.RepeatFrom = method == "vibratePattern" ? args[0].i : -1;
            Vibrator.Millis = method == "vibrate" ? args[0].i : 0;
        }
        /// <summary>A Java copy of the string.</summary>
        public static IntPtr NewStringUTF(string bytes) => Keep(bytes);
        /// <summary>A Java copy of the array.</summary>
        public static IntPtr ToIntArray(int[] array) => Keep(array.Clone());
        public static void DeleteLocalRef(IntPtr obj) => Take(obj);

        static IntPtr Keep(object copy)
        {
            lock (objects)
            {
                var handle = (IntPtr)(++lastObject);
                objects[handle] = copy;
                return handle;
            }
        }

        static object Take(IntPtr handle)
        {
            lock (objects)
            {
                objects.TryGetValue(handle, out var copy);
                objects.Remove(handle);
                return copy;
            }
        }
    }
}
