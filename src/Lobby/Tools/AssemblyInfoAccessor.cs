/*
 * Reads the game assembly's descriptive attributes: the short title (else the title), the build
 * configuration, the version with its branch, and the version of the data it was built for. A
 * value whose attribute is missing reads as an empty string.
 */
using System;
using System.Reflection;

namespace Lobby.Tools
{
    public static class AssemblyInfoAccessor
    {
        static Assembly Assembly { get { return typeof(AssemblyInfoAccessor).Assembly; } }

        static T Get<T>() where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(Assembly, typeof(T));
        }

        public static string Title
        {
            get
            {
                var shortTitle = Get<AssemblyShortTitle>();
                if (shortTitle != null)
                    return shortTitle.ShortTitle;
                var title = Get<AssemblyTitleAttribute>();
                return title != null ? title.Title : string.Empty;
            }
        }

        public static string Configuration
        {
            get
            {
                var c = Get<AssemblyConfigurationAttribute>();
                return c != null ? c.Configuration : string.Empty;
            }
        }

        /// <summary>
        /// The assembly version, followed by "-branch" when the assembly names its branch.
        /// </summary>
        public static string FullVersion
        {
            get
            {
                var version = Assembly.GetName().Version.ToString();
                var branch = Get<AssemblyBranchVersion>();
                return branch != null && !string.IsNullOrEmpty(branch.Branch) ? version + "-" + branch.Branch : version;
            }
        }

        public static string DataVersion
        {
            get
            {
                var v = Get<AssemblyDataVersion>();
                return v != null ? v.Version : string.Empty;
            }
        }

        /// <summary>
        /// A build for players: one whose configuration is neither Debug nor empty.
        /// </summary>
        public static bool IsShippingAssembly
        {
            get
            {
                var c = Configuration;
                return !string.IsNullOrEmpty(c) && !c.Equals("Debug", StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
