using System.Linq;
using System.Reflection;

namespace System
{
    public static class TypeEx
    {
        /// <summary>
        /// Searches the loaded assemblies for a type of that name; "Name&lt;&gt;" means the generic
        /// definition. False where none is loaded.
        /// </summary>
        public static bool TryFindByName(string name, out Type type)
        {
            var generic = name.EndsWith("<>");
            if (generic) name = name[..^2];

            type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                .FirstOrDefault(t => generic ? t.IsGenericTypeDefinition && t.Name.StartsWith(name + "`") : !t.IsGenericTypeDefinition && t.Name == name);
            return type != null;
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); }
        }

        /// <summary>
        /// True where type or one of its base types is baseType, or, for an open generic baseType,
        /// is built from it. A null baseType matches nothing.
        /// </summary>
        public static bool InheritsOpenGeneric(Type type, Type baseType)
        {
            for (var current = type; current != null && baseType != null; current = current.BaseType)
                if ((current.IsGenericType ? current.GetGenericTypeDefinition() : current) == baseType)
                    return true;
            return false;
        }
    }
}
