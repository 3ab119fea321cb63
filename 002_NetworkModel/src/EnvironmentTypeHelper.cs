/*
 * Counts EnvironmentType values once and maps each environment to a material-name suffix,
 * returning an empty suffix for any other value.
 */
using System;


public static class EnvironmentTypeHelper
{
    private static int _count = 0;
    
    static EnvironmentTypeHelper()
    {
        _count = Enum.GetValues(typeof(EnvironmentType)).Length;
    }

    public static string GetNameSuffix(EnvironmentType environment)
    {
        switch (environment)
        {
            case EnvironmentType.Garage:
                return "_garage";
            case EnvironmentType.Race:
                return "_race";
        }

        // Materials with default lighting model
        return string.Empty;
    }

    public static int Count => _count;
}
