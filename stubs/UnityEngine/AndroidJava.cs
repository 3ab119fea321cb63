// Stand-in for the Unity engine (UnityEngine): the Java bridge (AndroidJavaClass/Object, AndroidJNI, jvalue).
// There is no Java VM off an Android device: every call does nothing and answers the type's default (null pointers).
using System;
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
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => default;
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default;
        public FieldType GetStatic<FieldType>(string fieldName) => default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() => -1;
        public static IntPtr FindClass(string name) => IntPtr.Zero;
        public static IntPtr NewGlobalRef(IntPtr obj) => IntPtr.Zero;
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { }
        public static IntPtr NewStringUTF(string bytes) => IntPtr.Zero;
        public static IntPtr ToIntArray(int[] array) => IntPtr.Zero;
    }
}
