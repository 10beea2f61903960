/*
 * Resolves a type from a "TypeName, AssemblyName" string by loading the assembly and asking it for
 * the type. Load does this fresh on every call, while Load2 keeps static caches of assemblies and
 * found types. Load errors are logged and leave the outputs null. A type missing from a loaded
 * assembly gives a null type, with the assembly still returned.
 */
using System;
using System.Reflection;
using NLog;
using ProLink.Core.Util;
using System.Collections.Generic;

namespace ProLink.Core.Util
{
    public static class TypeLoader
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private static Dictionary<string, Assembly> _AssemblyCache = new Dictionary<string, Assembly>();
        private static Dictionary<string, Type> _TypeCache = new Dictionary<string, Type>();

        /// <summary>
        /// Uses the uncached Load and discards the assembly.
        /// </summary>
        public static Type LoadType(string path)
        {
            Type t = null;
            Assembly a = null;
            TypeLoader.Load(path, out t, out a);
            return t;
        }

        public static void Load(string path, out Type loadedType, out Assembly loadedAssembly)
        {
            Guard.StringNotNullOrEmpty(path, "path");

            loadedAssembly = null;
            loadedType = null;
            string assemblyName = string.Empty;
            try
            {
                // Only the first two comma-separated parts are used, so extra parts are dropped
                // from the assembly name. With fewer than two parts the index fails, and the error
                // is logged.
                string[] temp = path.Split(',');
                for (int i = 0; i < temp.Length; i++)
                {
                    temp[i] = temp[i].Trim();
                }
                assemblyName = temp[1];
                loadedAssembly = Assembly.Load(temp[1]);
                loadedType = loadedAssembly.GetType(temp[0]);
            }
            catch (Exception)
            {
                log.Error("Could not find " + assemblyName + " Assembly");
            }
        }

        public static void Load2(string path, out Type loadedType, out Assembly loadedAssembly)
        {
            Guard.StringNotNullOrEmpty(path, "path");

            loadedAssembly = null;
            loadedType = null;
            string assemblyName = string.Empty;
            try
            {
                string[] temp = path.Split(',');
                for (int i = 0; i < temp.Length; i++)
                {
                    temp[i] = temp[i].Trim();
                }

                // The key is the trimmed parts rejoined with commas, so "A.B, C" and "A.B,C" share
                // one entry.
                string key = string.Join(",", temp);

                if (_TypeCache.ContainsKey(key))
                {
                    // A cache hit returns the type without its assembly, leaving loadedAssembly
                    // null.
                    loadedType = _TypeCache[key];
                    return;
                }

                assemblyName = temp[1];
                if (_AssemblyCache.ContainsKey(assemblyName))
                {
                    loadedAssembly = _AssemblyCache[assemblyName];
                }
                else
                {
                    loadedAssembly = Assembly.Load(temp[1]);
                    _AssemblyCache[assemblyName] = loadedAssembly;
                }
                loadedType = loadedAssembly.GetType(temp[0]);
                // Types that are not found are not cached, so later calls retry GetType on the
                // cached assembly.
                if (loadedType != null)
                {
                    _TypeCache[key] = loadedType;
                }

            }
            catch (Exception)
            {
                log.Error("Could not find " + assemblyName + " Assembly");
            }
        }


    }
}
