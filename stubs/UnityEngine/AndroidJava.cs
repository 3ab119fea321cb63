// Stand-in for the Unity engine (UnityEngine): the Java bridge (AndroidJavaClass/Object, AndroidJNI, jvalue).
// There is no Java VM here. The bridge answers as a plain device does to the calls the game makes: the running
// activity gives its package name (Application.identifier), and the vibra proxy reports a vibrator (state 1: driven
// through JNI) whose vibrate/vibratePattern/stopVibrate are kept in Vibrator. Any other call does nothing and answers
// the type's default (null pointers).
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
        public void CallStatic(string methodName, params object[] args) { }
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

    public static class AndroidJNI
    {
        internal const string VibraProxy = "com.selsario.vibra.Proxy";
        // Handles: 1 is the vibra proxy class, a method id is 1 + the index of the proxy's static method, and int[]
        // copies live until the call they are handed to returns.
        static readonly string[] proxyMethods = { "vibrate", "vibratePattern", "stopVibrate" };
        static readonly Dictionary<IntPtr, int[]> arrays = new Dictionary<IntPtr, int[]>();
        static int lastArray = 1;

        public static int AttachCurrentThread() => 0;
        public static IntPtr FindClass(string name) => name.Replace('/', '.') == VibraProxy ? (IntPtr)1 : IntPtr.Zero;
        public static IntPtr NewGlobalRef(IntPtr obj) => obj;
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) =>
            clazz == (IntPtr)1 ? (IntPtr)(Array.IndexOf(proxyMethods, name) + 1) : IntPtr.Zero;
        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            if (clazz != (IntPtr)1 || methodID == IntPtr.Zero) return;
            var method = proxyMethods[(int)methodID - 1];
            int[] pattern = null;
            if (method == "vibratePattern")
                lock (arrays) if (arrays.TryGetValue(args[1].l, out pattern)) arrays.Remove(args[1].l);
            Vibrator.Pattern = pattern;
            Vibrator.RepeatFrom = method == "vibratePattern" ? args[0].i : -1;
            Vibrator.Millis = method == "vibrate" ? args[0].i : 0;
        }
        public static IntPtr NewStringUTF(string bytes) => IntPtr.Zero;
        /// <summary>A Java copy of the array.</summary>
        public static IntPtr ToIntArray(int[] array)
        {
            lock (arrays)
            {
                var handle = (IntPtr)(++lastArray);
                arrays[handle] = (int[])array.Clone();
                return handle;
            }
        }
    }
}
