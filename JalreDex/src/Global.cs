/*
 * Builds absolute pack URIs for resources in this assembly, caching the assembly's short name
 * after the first lookup.
 */
using System;
using System.Reflection;

namespace JalreDex
{
    internal static class Global
    {
        public static Uri MakePackUri(string relativeFile)
        {
            String uriString = "pack://application:,,,/" + AssemblyShortName + ";component/" + relativeFile;
            return new Uri(uriString);
        }
        private static string AssemblyShortName
        {
            get
            {
                if (_assemblyShortName == null)
                {
                    Assembly a = typeof(Global).Assembly;
                    //Pull out the short form of the assembly name
                    //from the full assembly name.
                    _assemblyShortName = a.ToString().Split(',')[0];
                }
                return _assemblyShortName;
            }
        }
        private static string _assemblyShortName;
    }
}
