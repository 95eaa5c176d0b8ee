using System.Reflection;

public static class AssemblyExtensions
{
    /// <summary>
    /// True when assembly is referencedAssembly itself or lists it among its references.
    /// </summary>
    public static bool References(this Assembly assembly, Assembly referencedAssembly)
    {
        if (assembly == referencedAssembly)
        {
            return true;
        }

        var fullName = referencedAssembly.FullName;
        foreach (var reference in assembly.GetReferencedAssemblies())
        {
            if (reference.FullName == fullName)
            {
                return true;
            }
        }

        return false;
    }
}
