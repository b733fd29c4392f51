/*
 * Looks up the game's texts by key through a handler that the static data registers. A key the
 * handler cannot answer (or any key before a handler is set) comes back as itself, so the screen
 * shows the key.
 */
namespace Localization
{
    /// <summary>Finds the text of a key; false when there is none.</summary>
    public delegate bool ResourcesAccessHandler(string key, out string value);

    public static class TextResources
    {
        private static ResourcesAccessHandler _handler;

        public static void SetResourcesAccessHandler(ResourcesAccessHandler handler)
        {
            _handler = handler;
        }

        public static string GetString(string key)
        {
            string value;
            if (_handler != null && _handler(key, out value))
            {
                return value ?? string.Empty;
            }
            return key;
        }
    }
}
