// Replacement for the maker's remote balance SDK (GBNHZinit, LANRIDORCloud): instead of a server,
// the sheets are CSV files in data/<CloudBalanceId>/<sheet>.csv beside the binaries (header row =
// field names), and the settings are data/settings.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

public static class GBNHZinit
{
    static JObject settings;

    static JObject Settings => settings ??= JObject.Parse(File.ReadAllText(Path.Combine(LANRIDORCloud.DataFolder, "settings.json")));

    /// <summary>The folder of the balance sheets under data/.</summary>
    public static string CloudBalanceId => (string)Settings["CloudBalanceId"];

    /// <summary>A number from the settings by key (the reward sizes reward1 and reward2 among them); 0 when absent.</summary>
    public static float GetDelay(string key) => Settings[key]?.Value<float>() ?? 0f;
}

public static class LANRIDORCloud
{
    public static string DataFolder => Path.Combine(AppContext.BaseDirectory, "data");

    /// <summary>The rows of a sheet as T; null for an empty sheet name or a missing file.</summary>
    public static T[] ReadSheet<T>(string id, string sheet)
    {
        if (string.IsNullOrWhiteSpace(sheet)) return null;
        string path = Path.Combine(DataFolder, id ?? string.Empty, sheet.Trim() + ".csv");
        if (!File.Exists(path)) return null;
        string[] lines = File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray();
        if (lines.Length == 0) return new T[0];
        FieldInfo[] columns = Split(lines[0]).Select(h => typeof(T).GetField(h.Trim(), BindingFlags.Public | BindingFlags.Instance)).ToArray();
        var rows = new List<T>();
        foreach (string line in lines.Skip(1))
        {
            object row = Activator.CreateInstance<T>();
            string[] cells = Split(line);
            for (int i = 0; i < columns.Length && i < cells.Length; i++)
                if (columns[i] != null) columns[i].SetValue(row, Parse(cells[i].Trim(), columns[i].FieldType));
            rows.Add((T)row);
        }
        return rows.ToArray();
    }

    static object Parse(string cell, Type type)
    {
        if (type == typeof(string)) return cell;
        if (cell.Length == 0) return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type.IsEnum) return Enum.Parse(type, cell, true);
        if (type == typeof(bool)) return cell == "1" || bool.Parse(cell);
        return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Comma-separated cells; a cell in double quotes may hold commas.</summary>
    static string[] Split(string line)
    {
        var cells = new List<string>();
        var cell = new System.Text.StringBuilder();
        bool quoted = false;
        foreach (char ch in line)
        {
            if (ch == '"') quoted = !quoted;
            else if (ch == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
            else cell.Append(ch);
        }
        cells.Add(cell.ToString());
        return cells.ToArray();
    }
}
