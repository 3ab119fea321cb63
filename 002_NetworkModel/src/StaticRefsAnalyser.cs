/*
 * When doCheck is set, reflects over every class in the executing assembly, reads each static
 * field and follows the fields of the objects it reaches, recursively. Each UnityEngine.Object
 * found whose name contains lookingFor is counted under a key built from its path, and with
 * printObjects so is any other non-null object. The counts go to AllStatics.log, which is
 * overwritten. The processed set ends cycles and repeat visits. doUnload calls
 * Resources.UnloadUnusedAssets once.
 */
using UnityEngine;
using System.IO;
using System;
using System.Reflection;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StaticRefsAnalyser : MonoBehaviour
{
    public bool doCheck = false;
    public bool doUnload = false;
    public bool printObjects = false;
    public string lookingFor;
    private StreamWriter file; 
    /// <summary>
    /// Maps each report key to the number of times that path, field and name combination was
    /// reached.
    /// </summary>
    private Dictionary<string, int> statics = new Dictionary<string, int>();
    /// <summary>
    /// Values already walked; a value seen again is skipped, which also stops cycles between
    /// objects.
    /// </summary>
    private HashSet<object> processed = new HashSet<object>();

    public static class GenericClassifier
    {
        /// <summary>
        /// True when the type implements some generic ICollection&lt;T&gt;; arrays and
        /// List&lt;T&gt; both qualify.
        /// </summary>
        public static bool IsICollection(Type type)
        {
            return Array.Exists(type.GetInterfaces(), IsGenericCollectionType);
        }

        public static bool IsIEnumerable(Type type)
        {
            return Array.Exists(type.GetInterfaces(), IsGenericEnumerableType);
        }

        private static bool IsGenericCollectionType(Type type)
        {
            return type.IsGenericType &&
                typeof(ICollection<>) == type.GetGenericTypeDefinition();
        }

        private static bool IsGenericEnumerableType(Type type)
        {
            return type.IsGenericType &&
                typeof(IEnumerable<>) == type.GetGenericTypeDefinition();
        }
    }

    void Update()
    {
        if (doCheck)
        {
            // Cleared both before and after the run, so references found are not kept alive
            // between checks.
            processed.Clear();
            statics.Clear();
            doCheck = false;

            using (file = new StreamWriter(File.Open("AllStatics.log", FileMode.Create),
                                        Encoding.GetEncoding(1251)))
            {
                DoCheck();
            }

            processed.Clear();
            statics.Clear();
        }

        if(doUnload)
        {
            doUnload = false;
            Resources.UnloadUnusedAssets();
        }
    }

    private void DoCheck()
    {
        var q = from t in Assembly.GetExecutingAssembly().GetTypes()
            where t.IsClass
            select t;

        foreach(var t in q)
        {
            var flds = t.GetFields(BindingFlags.Static
                                 | BindingFlags.Public
                                 | BindingFlags.NonPublic);

            foreach(var fld in flds)
            {
                if (!fld.IsStatic)
                    continue;

                // Static fields are read with a null instance; the class name starts the hierarchy
                // path.
                ProcessField(t.Name, fld, null);
                
            }
        }

        // Written only after the whole walk, one line per key in the form "key N times".
        foreach(var pair in statics)
        {
            file.WriteLine(string.Format("{0} {1} times", pair.Key, pair.Value));
        }
    }

    private void ProcessField(string hierarchy, FieldInfo field, object obj)
    {
        object result;

        // Any exception while reading a field skips that field and everything under it.
        try
        {
            result = field.GetValue(obj);
            if (processed.Contains(result))
                return;

            // Values of type Opponents are not counted or walked.
            if (result as Opponents)
                return;
        }
        catch(Exception)
        {
            return;
        }

        // Added before the null check, so null goes into the set once and later null fields return
        // at the Contains test.
        processed.Add(result);

        if (result == null)
            return;

        CheckBehaviour(result, hierarchy, field);

        var objType = result.GetType();

        // For collections, only the non-null reference-type elements are counted and walked, under
        // the path extended by this field's name; struct elements and the collection's own fields
        // are not walked.
        if(GenericClassifier.IsICollection(objType))
        {
            var fieldAsCollection = result as IEnumerable;
            foreach (var element in fieldAsCollection)
            {
                if (element == null)
                    continue;

                var subType = element.GetType();

                if (subType.IsClass)
                {
                    CheckBehaviour(element, hierarchy + "->" + field.Name, field);

                    // Static fields are included again here, but values already in processed
                    // return at once.
                    var subFields = subType.GetFields(BindingFlags.Instance
                                 | BindingFlags.Static
                                 | BindingFlags.Public
                                 | BindingFlags.NonPublic);

                    foreach (var subfld in subFields)
                    {
                        ProcessField(hierarchy + "->" + field.Name, subfld, element);
                    }
               }
            }
        }
        else if (objType.IsClass)
        {

            var flds = result.GetType().GetFields(BindingFlags.Instance
                                 | BindingFlags.Static
                                 | BindingFlags.Public
                                 | BindingFlags.NonPublic);

            foreach (var fld in flds)
            {
                ProcessField(hierarchy + "->" + field.Name, fld, result);
            }
        }
    }

    private void CheckBehaviour(object result, string hierarchy, FieldInfo field)
    {
        string key = null;

        // Unity objects count only when their name contains lookingFor, whatever printObjects
        // says.
        if(result as UnityEngine.Object)
        {
            var name = (result as UnityEngine.Object).name;
            if(name != null && name.Contains(lookingFor))
            {
                key = "classes + " + hierarchy + "  " + field.Name + "  " + name;
            }
        }
        else if(printObjects && result != null)
        {
            key = "classes + " + hierarchy + "  " + field.Name + "  " + result.ToString();
        }

        if (key != null )
        {
            int count = 0;
            // TryGetValue leaves count at 0 for a new key, so the first hit stores 1.
            statics.TryGetValue(key, out count);
            count++;
            statics[key] = count;
        }
    }
}
