/*
 * Keeps a static table of loading-screen dialog lines, grouped by key. The table is filled once,
 * from either a semicolon-separated text asset or an XML table, and Unload clears it.
 * GetRandomDialog asks GetDialogList for a person's lines, and GetDialogList finds the table key
 * through a per-person prefix test in GetPersonNameFromDictionary. A load call must come before
 * any lookup, because the lookups read the table without a null check.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LoadingDialogsController
{
    public const string FILE_NAME = "LoadingScreenDialogsTable";
    /// <summary>
    /// Maps each first-column key to all texts found for it, in file order. It is null before
    /// loading and after Unload.
    /// </summary>
    private static Dictionary<string, List<string>> dialogs { set; get; }

    private static string GetPersonNameFromDictionary(LevelData.Comics.PersonList person)
    {
        string name = string.Empty;

        // Stays null for persons with no prefix rule, so those persons get the empty string and no
        // dialogs.
        System.Func<string, bool> isValidName = null;
        switch (person)
        {
            case LevelData.Comics.PersonList.FettyWap:
                isValidName = delegate(string key)
                {
                    return (key.StartsWith("fetty") || key.StartsWith("fatty"));
                };
                break;
            case LevelData.Comics.PersonList.Monty:
                isValidName = delegate(string key)
                {
                    return key.StartsWith("monty");
                };
                break;
            case LevelData.Comics.PersonList.UNDERGROUND:
                isValidName = delegate(string key)
                {
                    return key.StartsWith("underground");
                };
                break;
        }

        if (isValidName == null)
            return name;

        // Keys are tested trimmed and lower-cased, but the stored key is returned: "
        // Underground_1" tests as "underground_1" and comes back unchanged. The first match in the
        // dictionary's enumeration order wins.
        foreach (var key in dialogs.Keys)
        {
            var searchKey = key.Trim().ToLower();

            if (isValidName(searchKey))
            {
                name = key;
                break;
            }
        }

        return name;
    }

    public static void LoadDialogFile()
    {
        var asset = ResourcesLoader.Load<TextAsset>(FILE_NAME);

        LoadCSVDialogs(asset.text);
    }

    public static void LoadFromXml(TextAsset asset)
    {
        // Once the table holds entries, later loads are ignored until Unload resets it.
        if (dialogs != null && dialogs.Count > 0)
            return;

        dialogs = new Dictionary<string, List<string>>();

        var gdata = Xml2Table.LoadXmlFromAsset(asset);

        var length = gdata.data.Count - 1;
        var headerData = gdata.data[0];

        // Row 0 is the header, so rows 1 to Count-1 are read, with column 0 as the key and column
        // 1 as the text.
        for (int i = 0; i < length; i++)
        {
            var headerTuple = gdata.data[i + 1];

            string key = headerTuple[0];
            string text = headerTuple[1];

            if (dialogs.ContainsKey(key))
            {
                dialogs[key].Add(text);
            }
            else
            {
                dialogs.Add(key, new List<string> { text });
            }

        }
    }

    public static void LoadCSVDialogs(string text)
    {
        if (dialogs != null && dialogs.Count > 0)
            return;

        // Empty lines are dropped, and index 0 is the header row.
        var lines = text.Split(new[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

        dialogs = new Dictionary<string, List<string>>();

        //first line is headers
        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i];

            // A line "underground;Hello" gives key "underground" and dialog "Hello". A repeated
            // key appends to the same list.
            var fields = line.Split(';');

            string key = fields[0];
            string dialog = fields[1];

            if (dialogs.ContainsKey(key))
            {
                dialogs[key].Add(dialog);
            }
            else
            {
                dialogs.Add(key, new List<string> { dialog });
            }
        }
    }

    public static List<string> GetDialogList(LevelData.Comics.PersonList person)
    {
        List<string> texts = new List<string>();

        var key = GetPersonNameFromDictionary(person);

        if (!string.IsNullOrEmpty(key))
        {
            // Returns the table's own list, so a caller that changes it alters the stored dialogs.
            texts = dialogs[key];
        }

        return texts;
    }

    public static string GetRandomDialog(LevelData.Comics.PersonList person)
    {
        string text = string.Empty;

        var dialog = GetDialogList(person);

        if (dialog.Count > 0)
        {
            // Unity's integer Range excludes the upper bound, so with 3 lines the index is 0, 1 or
            // 2.
            var index = UnityEngine.Random.Range(0, dialog.Count);

            text = dialog[index];
        }

        return text;
    }

    /// <summary>
    /// Setting the table to null lets the next load call fill it again.
    /// </summary>
    public static void Unload()
    {
        if (dialogs != null)
        {
            dialogs.Clear();
            dialogs = null;
        }
    }
}
