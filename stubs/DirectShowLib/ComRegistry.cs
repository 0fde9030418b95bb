// Stands in for COM activation (CoCreateInstance) and the Windows registry / system device enumerator:
// CLSID -> managed stand-in type, friendly name and filter categories.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class StandInFilterAttribute : Attribute
    {
        public StandInFilterAttribute(string friendlyName, string category)
        {
            FriendlyName = friendlyName;
            Category = string.IsNullOrEmpty(category) ? Guid.Empty : new Guid(category);
        }

        public string FriendlyName { get; }

        public Guid Category { get; }
    }

    public static class ComRegistry
    {
        public sealed class Entry
        {
            public Guid Clsid;
            public string FriendlyName;
            public Func<object> Factory;
            public readonly List<Guid> Categories = new List<Guid>();
        }

        private static readonly object Sync = new object();
        private static readonly List<Entry> Entries = new List<Entry>();
        private static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();
        private static bool initialized;

        /// <summary>
        /// An unknown CLSID gives null here, unlike CoCreateInstance, which fails with
        /// REGDB_E_CLASSNOTREG.
        /// </summary>
        public static object CreateInstance(Guid clsid)
        {
            var e = Find(clsid);
            return e?.Factory();
        }

        public static void Register(Guid clsid, Type type, string friendlyName, Guid category)
        {
            lock (Sync)
            {
                var e = Entries.FirstOrDefault(x => x.Clsid == clsid);
                if (e == null)
                {
                    e = new Entry { Clsid = clsid };
                    Entries.Add(e);
                }

                e.Factory = () => Activator.CreateInstance(type);
                e.FriendlyName = friendlyName ?? e.FriendlyName;
                if (category != Guid.Empty && !e.Categories.Contains(category))
                {
                    e.Categories.Add(category);
                }
            }
        }

        public static Entry[] GetEntries(Guid category)
        {
            EnsureInitialized();
            lock (Sync)
            {
                return Entries.Where(e => e.Categories.Contains(category)).ToArray();
            }
        }

        public static Entry Find(Guid clsid)
        {
            EnsureInitialized();
            lock (Sync)
            {
                return Entries.FirstOrDefault(x => x.Clsid == clsid);
            }
        }

        private static void EnsureInitialized()
        {
            // The whole first scan runs under the lock, so no caller sees a half-filled registry.
            lock (Sync)
            {
                if (initialized)
                {
                    return;
                }

                initialized = true;
                AppDomain.CurrentDomain.AssemblyLoad += (s, a) => Scan(a.LoadedAssembly);
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Scan(a);
                }

                try
                {
                    foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                    {
                        try
                        {
                            var name = AssemblyName.GetAssemblyName(file);
                            if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == name.Name))
                            {
                                Scan(Assembly.LoadFrom(file));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static void Scan(Assembly assembly)
        {
            lock (Sync)
            {
                if (!Scanned.Add(assembly))
                {
                    return;
                }
            }

            try
            {
                var own = typeof(ComRegistry).Assembly;
                if (assembly != own && !assembly.GetReferencedAssemblies().Any(n => n.Name == own.GetName().Name))
                {
                    return;
                }

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }

                foreach (var t in types)
                {
                    if (t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null || !t.IsDefined(typeof(GuidAttribute), false))
                    {
                        continue;
                    }

                    foreach (StandInFilterAttribute a in t.GetCustomAttributes(typeof(StandInFilterAttribute), false))
                    {
                        Register(t.GUID, t, a.FriendlyName, a.Category);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
