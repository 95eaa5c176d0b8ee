/*
 * Builds a process-wide map from each CachedAttribute subclass to the types that carry it, by
 * scanning assemblies with reflection. Load fills the map once and subscribes to
 * AppDomain.AssemblyLoad so that later assemblies are scanned as they arrive. Both paths go
 * through LoadFromAssembly, which records each assembly in a set so it is scanned only once. All
 * access to the map happens under one lock, and Version rises whenever a scan adds entries, so
 * callers can tell that earlier results may be out of date.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Pairs a getter delegate and a setter delegate for one member of T.
/// </summary>
public struct Accessor<T, TMember>
{
    public readonly Func<T, TMember> Getter;
    public readonly Action<T, TMember> Setter;

    public Accessor(Func<T, TMember> getter, Action<T, TMember> setter)
    {
        Getter = getter;
        Setter = setter;
    }
}

public static class AttributeCache
{
    private static readonly object m_lock = new object();
    private static readonly HashSet<Assembly> m_scannedAssemblies = new HashSet<Assembly>();
    private static Dictionary<Type, List<Type>> m_attributeOnTypes;
    /// <summary>
    /// Increments only when a scanned assembly contributed at least one attribute.
    /// </summary>
    public static int Version { get; private set; }

    public static ListReader<Type> GetTypesWithAttribute<T>() where T : CachedAttribute
    {
        return GetTypesWithAttribute(typeof(T));
    }

    public static ListReader<Type> GetTypesWithAttribute(Type attributeType)
    {
        // Cheap after the first call, because Load returns at once when the map already exists.
        Load();

        lock (m_lock)
        {
            if (!m_attributeOnTypes.TryGetValue(attributeType, out var set))
            {
                return ListReader<Type>.Empty;
            }

            return set;
        }
    }

    public static void Load()
    {
        lock (m_lock)
        {
            if (m_attributeOnTypes == null)
            {
                m_attributeOnTypes = new Dictionary<Type, List<Type>>(16);

                // Assemblies loaded after this subscription are scanned by OnAssemblyLoad, so later
                // loads still add to the cache; one that is also in the snapshot below is scanned
                // once.
                AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();

                foreach (var assembly in assemblies)
                {
                    LoadFromAssembly(assembly);
                }
            }
        }
    }

    private static void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
    {
        LoadFromAssembly(args.LoadedAssembly);
    }

    private static void LoadFromAssembly(Assembly assembly)
    {
        if (!assembly.References(typeof(CachedAttribute).Assembly))
        {
            return;
        }

        lock (m_lock)
        {
            // Load holds m_lock while calling here, which works because a C# lock is re-entrant on
            // the same thread.
            if (!m_scannedAssemblies.Add(assembly))
            {
                return;
            }

            bool foundAnyAttributes = false;
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The types that loaded are still scanned; the others are null here.
                types = e.Types;
            }

            foreach (var type in types)
            {
                if (type == null)
                {
                    continue;
                }

                // Entries are keyed by the attribute's runtime type, so a type tagged with a
                // subclass of CachedAttribute is listed under that subclass. Passing true can also
                // pick up attributes declared on base classes.
                foreach (var attribute in type.GetCustomAttributes<CachedAttribute>(true))
                {
                    var attributeType = attribute.GetType();

                    if (!m_attributeOnTypes.TryGetValue(attributeType, out var list))
                    {
                        list = new List<Type>();
                        m_attributeOnTypes[attributeType] = list;
                    }

                    list.Add(type);

                    foundAnyAttributes = true;
                }
            }

            if (foundAnyAttributes)
            {
                Version++;
            }
        }
    }
}

public abstract class CachedAttribute : Attribute
{
    protected CachedAttribute()
    {
    }
}
