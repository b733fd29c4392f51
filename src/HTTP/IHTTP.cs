/*
 * Get takes a URL and answers through a callback with a string and a flag.
 */
using System;

namespace HTTP
{
    /// <summary>
    /// Выполняет HTTP запросы
    /// </summary>
    public interface IHTTP
    {
        void Get(string url, Action<string, bool> callback);
    }
}
