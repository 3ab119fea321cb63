/*
 * List helpers in place of LINQ: random reordering, last and random element picks, array copying
 * and filtering. Shuffle, Last and Random are extension methods, while ToArray and Where are
 * called as plain static methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class MicroLinq
{
    public static List<T> Shuffle<T> (this List<T> source) {
        List<T> before = new List<T>(source);
        List<T> after = new List<T>();
        System.Random rnd = new System.Random();
        // Each pass draws one remaining element at random, so every element moves exactly once
        // into the result, and the source list is left unchanged.
        while (before.Count > 0){
            T selectedT = before[rnd.Next(0, before.Count)];
            before.Remove(selectedT);
            after.Add(selectedT);
        }
        return after;
    }
    
    public static T Last<T>(this List<T> source){
        return (source.Count > 0) ? source[source.Count-1] : default(T);
    }
    
    public static T [] ToArray<T> (List<T> source) {
        T[] _target = new T[source.Count];
        for (int n=0;n<source.Count;n++){
            _target[n] = source[n];
        }
        return _target; 
    }
    
    public static List<T> Where<T> (List<T> source, Func<T, bool> predicate) {
        List<T> rList = new List<T>();
        for (int n = 0; n<source.Count;n++){
            T selT = source[n];

            if (predicate(selT)) {
                rList.Add(selT);
            }
        }
        return rList;
    }
    public static T Random<T>(this List<T> source){
        if (source.Count == 0)
            return default(T);
        // Integer Range excludes its upper bound, so the index stays below Count.
        return source[UnityEngine.Random.Range(0,source.Count)];
    }

}
