/*
 * Returns a new random GUID as text in the default hyphenated 36-character form.
 */
using System;

public static class GuidUtil
{
    public static string GetNewGuidString()
    {
       
        return Guid.NewGuid().ToString();
    }
}
