/*
 * Counts the ReflectionType values once, on first use, and exposes that number as Count.
 */
using System;

public static class ReflectionTypeHelper
{
    private static readonly int _count = 0;

    static ReflectionTypeHelper()
    {
        // Three values today, so Count is 3.
        _count = Enum.GetValues(typeof(ReflectionType)).Length;
    }

    public static int Count => _count;
}
