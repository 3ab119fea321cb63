/*
 * Counts ClearCoatType values once, in the static constructor.
 */
using System;

public static class ClearCoatTypeHelper
{
    private static readonly int _count = 0;

    static ClearCoatTypeHelper()
    {
        _count = Enum.GetValues(typeof(ClearCoatType)).Length;
    }

    public static int Count => _count;
}
