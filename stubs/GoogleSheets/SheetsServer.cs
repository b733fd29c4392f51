// Stand-in for Google's sheets service: a small local web server that serves the sheets of a
// spreadsheet from CSV files, answering the two calls of the Sheets web API that GSLoader makes:
//   GET /v4/spreadsheets/{id}               -> { "spreadsheetId", "sheets": [ { "properties": { "title" } } ] }
//   GET /v4/spreadsheets/{id}/values/{title} -> { "range", "majorDimension": "ROWS", "values": [[...], ...] }
// A spreadsheet is a folder <root>/<id>/ holding one <title>.csv per sheet.
// Usage: dotnet run --project stubs/GoogleSheets -- <root folder> <prefix such as http://127.0.0.1:8090/>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace GoogleSheets
{
    public sealed class SheetsServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _root;

        public SheetsServer(string root, string prefix)
        {
            _root = root;
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(Serve);
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2) { Console.Error.WriteLine("usage: <root folder> <prefix>"); return 2; }
            using (new SheetsServer(args[0], args[1]))
            {
                Console.WriteLine("serving sheets from {0} at {1}", Path.GetFullPath(args[0]), args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                int status = 200;
                object body;
                // Only the path is read, so the query string, and with it any API key or access
                // token, is ignored; Google's service refuses a request that carries neither.
                try { body = Answer(ctx.Request.Url.AbsolutePath, out status); }
                catch (Exception ex) { status = 500; body = Error(500, ex.Message); }
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        static object Error(int code, string message) { return new { error = new { code, message } }; }

        object Answer(string path, out int status)
        {
            var parts = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            status = 404;
            if (parts.Length < 3 || parts[0] != "v4" || parts[1] != "spreadsheets") return Error(404, "not found");
            var dir = Path.Combine(_root, parts[2]);
            if (parts[2].Contains("..") || !Directory.Exists(dir)) return Error(404, "Requested entity was not found.");
            if (parts.Length == 3)
            {
                status = 200;
                // Sheets are listed by file name in ordinal order, each with a title only; the
                // service lists them in tab order and gives more properties, such as each sheet's
                // id.
                var sheets = Directory.GetFiles(dir, "*.csv").OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => new { properties = new { title = Path.GetFileNameWithoutExtension(f) } });
                return new { spreadsheetId = parts[2], sheets };
            }
            if (parts.Length == 5 && parts[3] == "values")
            {
                // Any cell range after '!' is dropped and the whole sheet is sent, where the
                // service sends only the requested cells.
                var title = parts[4].Split('!')[0];
                var file = Path.Combine(dir, title + ".csv");
                if (title.Contains("..") || !File.Exists(file)) { status = 400; return Error(400, "Unable to parse range: " + parts[4]); }
                status = 200;
                return new { range = title + "!A1:Z1000", majorDimension = "ROWS", values = ReadCsv(File.ReadAllText(file)) };
            }
            return Error(404, "not found");
        }

        /// <summary>Rows of a CSV text: commas between cells, quotes around cells that hold commas,
        /// quotes or line breaks, a doubled quote for a quote; trailing empty cells are dropped as
        /// the service drops them.</summary>
        public static List<List<string>> ReadCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else cell.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString()); cell.Clear();
                    EndRow(rows, row);
                    row = new List<string>();
                }
                else cell.Append(c);
            }
            if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); EndRow(rows, row); }
            return rows;
        }

        static void EndRow(List<List<string>> rows, List<string> row)
        {
            while (row.Count > 0 && row[row.Count - 1] == "") row.RemoveAt(row.Count - 1);
            rows.Add(row);
        }

        public void Dispose() { _listener.Stop(); _listener.Close(); }
    }
}
