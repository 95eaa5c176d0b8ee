using System;
using System.Collections.Generic;

public static class EnumNameExtensions 
{
    private static class Cache<TEnum>
        where TEnum : struct, Enum
    {
        /// <summary>
        /// One dictionary per enum type; it is filled lazily, under a lock on the dictionary.
        /// </summary>
        public static Dictionary<TEnum, string> Lookup = new Dictionary<TEnum, string>(EnumComparer<TEnum>.Default);
    }
    
    public static string GetName<TEnum>(this TEnum enumValue)
        where TEnum : struct, Enum
    {
        // ToString allocates a string on each call; caching it means each value allocates only
        // once.
        lock (Cache<TEnum>.Lookup)
        {
            if(!Cache<TEnum>.Lookup.TryGetValue(enumValue, out var str))
                Cache<TEnum>.Lookup[enumValue] = str = enumValue.ToString();
            return str;
        }
    }
}
