/*
 * Forces methods to be compiled ahead of use. The generic helper takes each non-generic method
 * declared on a type and asks for its function pointer, which makes the runtime compile it.
 * `Precompile()` instead runs one `MicroLinq.Last` call and one Thrift serialization of the
 * settings profile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Thrift;
using Thrift.Protocol;
using System.Reflection;
using Thrift.Transport;

using NetworkModel;

public class JIT {
    /// <summary>
    /// Keeps the collected pointers in a static list that only grows.
    /// </summary>
    static List<IntPtr> _methodPtrs = new List<IntPtr>();

    static void Precompile<T>() {
        var t = typeof(T);
        var methods = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        foreach (var method in methods)
        {
            if (method.IsGenericMethod)
                continue;
            _methodPtrs.Add(method.MethodHandle.GetFunctionPointer());
        }
    }

    public static void Precompile(){
        MicroLinq.Last(new List<string>{ null });
        TMemoryBuffer.Serialize(Settings.Instance.profile);
    }
}
