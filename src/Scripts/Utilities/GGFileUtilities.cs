/*
 * String helpers for building and testing file names and extensions.
 */
using System.IO;

namespace BrataRen.MergeDragons
{
public static class GGFileUtilities
{
    public static string GetFilename(string fullpath)
    {
        return Path.GetFileNameWithoutExtension(fullpath);
    }

    public static string AddExtension(string path, string extension)
    {
        // Adds the dot itself, so "file" with "png" gives "file.png", while ".png" would give
        // "file..png".
        return path + "." + extension;
    }

    public static bool HasExtension(string fullPath, string extension)
    {
        // Only the actual extension is lowercased, so pass a lowercase extension without its dot:
        // "a.PNG" with "png" is true.
        return Path.GetExtension(fullPath).ToLower().Equals("." + extension);
    }

    public static bool HasSuffix(string fullPath, string suffix)
    {
        // Case-sensitive and tested on the name without extension: "icon_hd.png" with "_hd" is
        // true.
        return Path.GetFileNameWithoutExtension(fullPath).EndsWith(suffix, System.StringComparison.Ordinal);
    }
}
}
