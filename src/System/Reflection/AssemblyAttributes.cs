/*
 * Defines four assembly-level attributes in the System.Reflection namespace. Each keeps one string
 * from its constructor and exposes it through a read-only property: a branch, a component name, a
 * data version and a short title.
 */
using System;

namespace System.Reflection
{
    /// <summary>
    /// Can be applied only to the assembly, like the three attributes below.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyBranchVersion : Attribute
    { 
        private String _branch;

        public AssemblyBranchVersion(String branch)
        {
            _branch = branch;
        }

        public String Branch
        {
            get
            {
                return _branch;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyComponentName : Attribute
    {
        private String _name;

        public AssemblyComponentName(String name)
        {
            _name = name;
        }

        public String Name
        {
            get
            {
                return _name;
            }
        }
    }


    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyDataVersion : Attribute
    {
        private String _version;

        public AssemblyDataVersion(String version)
        {
            _version = version;
        }

        public String Version
        {
            get
            {
                return _version;
            }
        }
    }

    /// <summary>
    /// The constructor's shortDescription argument is what ShortTitle returns.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyShortTitle: Attribute
    {
        private String _shortTitle;
        public AssemblyShortTitle(String shortDescription)
        {
            _shortTitle = shortDescription;
        }

        public String ShortTitle
        {
            get
            {
                return _shortTitle;
            }
        }
    }
    
}
