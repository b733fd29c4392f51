/*
 * Loads every sheet of a Google spreadsheet through the Sheets web API (v4) and hands back one
 * JSON object shaped like StaticData: a field per sheet title holding its rows as objects keyed by
 * the header row (cells as strings; an empty cell is an empty text for a text field of StaticData's
 * row class and left out for any other, so that numbers and enums keep their defaults), except
 * Settings, which is one object, built from its Key/Value rows (or its first row when it has
 * columns of its own). The first request lists the sheets, then each sheet's values are fetched in
 * turn. Any failure (no server, an unknown spreadsheet, an answer that is not what the API gives)
 * ends in the callback with an empty text and false. The service's address is GOOGLE_SHEETS_URL when set, else Google's own;
 * GOOGLE_SHEETS_KEY, when set, is sent as the API key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HTTP;
using App.Data;
using Unity.Components.Logs;

namespace GoogleDocs
{
    public class GSLoader
    {
        private const string DefaultUrl = "https://sheets.googleapis.com";
        private const string SettingsSheet = "Settings";

        private readonly IHTTP _http;

        public GSLoader(IHTTP http)
        {
            _http = http;
        }

        /// <summary>The address of the Sheets service, without a trailing slash.</summary>
        public static string BaseUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("GOOGLE_SHEETS_URL");
                if (string.IsNullOrEmpty(url)) url = DefaultUrl;
                return url.TrimEnd('/');
            }
        }

        private static string KeyQuery
        {
            get
            {
                var key = Environment.GetEnvironmentVariable("GOOGLE_SHEETS_KEY");
                return string.IsNullOrEmpty(key) ? string.Empty : "?key=" + Uri.EscapeDataString(key);
            }
        }

        public void LoadAllSheets(string sheetId, Action<string, bool> callback)
        {
            string spreadsheetUrl = BaseUrl + "/v4/spreadsheets/" + Uri.EscapeDataString(sheetId ?? string.Empty);
            Log.Debug("google sheets: loading spreadsheet '{0}'", sheetId);

            _http.Get(spreadsheetUrl + KeyQuery, (text, ok) =>
            {
                List<string> titles;
                if (!ok || !TryReadTitles(text, out titles))
                {
                    Fail(callback, "the spreadsheet could not be read");
                    return;
                }
                LoadSheets(spreadsheetUrl, titles, 0, new JObject(), callback);
            });
        }

        private void LoadSheets(string spreadsheetUrl, List<string> titles, int index, JObject data, Action<string, bool> callback)
        {
            if (index == titles.Count)
            {
                Log.Debug("google sheets: {0} sheets loaded", titles.Count);
                callback(data.ToString(Formatting.Indented), true);
                return;
            }

            string title = titles[index];
            _http.Get(spreadsheetUrl + "/values/" + Uri.EscapeDataString(title) + KeyQuery, (text, ok) =>
            {
                JToken sheet;
                if (!ok || !TryReadSheet(title, text, out sheet))
                {
                    Fail(callback, "sheet '" + title + "' could not be read");
                    return;
                }
                data[title] = sheet;
                LoadSheets(spreadsheetUrl, titles, index + 1, data, callback);
            });
        }

        private static void Fail(Action<string, bool> callback, string reason)
        {
            Log.Warning("google sheets: {0}", reason);
            callback(string.Empty, false);
        }

        /// <summary>The titles in sheets[].properties.title of a spreadsheet.</summary>
        private static bool TryReadTitles(string json, out List<string> titles)
        {
            titles = new List<string>();
            try
            {
                var sheets = JObject.Parse(json)["sheets"] as JArray;
                if (sheets == null) return false;
                foreach (var s in sheets)
                {
                    var title = s["properties"]?["title"]?.Value<string>();
                    if (string.IsNullOrEmpty(title)) return false;
                    titles.Add(title);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>A sheet's value range as a list of row objects, or, for Settings, one object.</summary>
        private static bool TryReadSheet(string title, string json, out JToken sheet)
        {
            sheet = null;
            var rows = new List<List<string>>();
            try
            {
                var range = JObject.Parse(json);
                var values = range["values"];
                if (values != null && values.Type != JTokenType.Array) return false;
                if (values != null)
                {
                    foreach (var row in values)
                    {
                        if (row.Type != JTokenType.Array) return false;
                        var cells = new List<string>();
                        foreach (var cell in row) cells.Add(rows.Count == 0 ? CellText(cell).Trim() : CellText(cell));
                        rows.Add(cells);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            var header = rows.Count > 0 ? rows[0] : new List<string>();
            var rowType = RowType(title);
            var objects = new JArray();
            for (int i = 1; i < rows.Count; i++)
            {
                var obj = new JObject();
                bool any = false;
                for (int j = 0; j < header.Count; j++)
                {
                    if (header[j].Length == 0) continue;
                    string cell = j < rows[i].Count ? rows[i][j] : string.Empty;
                    any |= cell.Length > 0;
                    if (cell.Length > 0 || IsText(rowType, header[j])) obj[header[j]] = cell;
                }
                if (any) objects.Add(obj);
            }

            if (title != SettingsSheet)
            {
                sheet = objects;
                return true;
            }

            bool keyValue = header.Count == 2 && string.Equals(header[1], "Value", StringComparison.OrdinalIgnoreCase);
            var settings = new JObject();
            if (keyValue)
            {
                foreach (JObject row in objects)
                {
                    var key = row[header[0]];
                    var value = row[header[1]];
                    if (key != null && value != null) settings[key.Value<string>()] = value;
                }
            }
            else if (objects.Count > 0)
            {
                settings = (JObject)objects[0];
            }
            sheet = settings;
            return true;
        }

        /// <summary>The class a sheet's rows are read into: the element type of StaticData's field of
        /// that name; null for a sheet StaticData does not have.</summary>
        private static Type RowType(string title)
        {
            var field = typeof(StaticData).GetField(title);
            if (field == null) return null;
            var type = field.FieldType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return type;
        }

        /// <summary>An empty cell of a text field is an empty text; of any other field (a number, an
        /// enum) it is left out, so the field keeps its default.</summary>
        private static bool IsText(Type rowType, string column)
        {
            if (rowType == null) return false;
            var field = rowType.GetField(column, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return field != null && field.FieldType == typeof(string);
        }

        private static string CellText(JToken cell)
        {
            if (cell.Type == JTokenType.Null) return string.Empty;
            var value = cell as JValue;
            if (value == null) return cell.ToString(Formatting.None);
            return Convert.ToString(value.Value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
