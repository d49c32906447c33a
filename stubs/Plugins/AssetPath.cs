// Stand-in for the AssetPath editor plug-in: marks a string field as a project asset path, and turns such a path
// into the path that Resources.Load takes.
using System;

public static class AssetPath
{
    [AttributeUsage(AttributeTargets.Field)]
    public class Attribute : System.Attribute
    {
        public Attribute(Type type)
        {
        }
    }

    /// <summary>The part of the path after its Resources/ folder; empty where it has none.</summary>
    public static string ConvertToResourcesPath(string projectPath)
    {
        const string folder = "Resources/";
        string path = (projectPath ?? string.Empty).Replace('\\', '/');
        int index = path.IndexOf(folder, StringComparison.Ordinal);
        return index < 0 ? string.Empty : path.Substring(index + folder.Length);
    }
}
