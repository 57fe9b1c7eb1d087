// A small working replacement of NGUI's Localization: reads the game's table Localization.csv
// (KEY,English lines) from the output folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class Localization {
    private static Dictionary<string, string> table;

    /// <summary>
    /// The English text of the key, or the key itself when the table lacks it.
    /// </summary>
    public static string Get(string key) {
        if (table == null) {
            table = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Localization.csv")).Skip(1)
                .Select(line => line.Split(new [] {','}, 2)).ToDictionary(pair => pair[0], pair => pair[1]);
        }
        string value;
        return table.TryGetValue(key, out value) ? value : key;
    }
}
