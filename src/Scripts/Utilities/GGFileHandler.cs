/*
 * Wraps System.IO file and folder calls so that a failure is logged through Unity and reported as
 * false or null instead of an exception. Exists, ExistsFolder, CreateFolder and GetAllFiles call
 * straight through without this guard, so their exceptions still reach the caller.
 */
using System.IO;
using UnityEngine;

namespace BrataRen.MergeDragons
{
public static class GGFileHandler
{
    public static bool Write(string path, byte[] data)
    {
        try
        {
            File.WriteAllBytes(path, data);
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Returns null on any failure, so callers must check for null before using the bytes.
    /// </summary>
    public static byte[] Read(string path)
    {
        try
        {
            return File.ReadAllBytes(path);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    /// <summary>
    /// File.Delete does not throw for a missing file, so that case still returns true.
    /// </summary>
    public static bool Delete(string path)
    {
        try
        {
            File.Delete(path);
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// With recursive false, Directory.Delete throws on a non-empty folder, so this returns false.
    /// </summary>
    public static bool DeleteFolder(string folder, bool recursive)
    {
        try
        {
            Directory.Delete(folder, recursive);
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// File.Move throws when the destination already exists, so that case returns false; use Copy
    /// to overwrite.
    /// </summary>
    public static bool Move(string fromPath, string toPath)
    {
        try
        {
            File.Move(fromPath, toPath);
            return true;
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    public static bool Copy(string fromPath, string toPath)
    {
        try
        {
            // The true flag overwrites an existing destination file.
            File.Copy(fromPath, toPath, true);
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    public static bool Exists(string path)
    {
        return File.Exists(path);
    }

    public static bool ExistsFolder(string folder)
    {
        return Directory.Exists(folder);
    }

    /// <summary>
    /// Also creates missing parent folders and does nothing when the folder already exists.
    /// </summary>
    public static void CreateFolder(string folder)
    {
        Directory.CreateDirectory(folder);
    }

    public static string[] GetAllFiles(string folder)
    {
        // Lists only the folder's top-level files, each as a path that includes the folder.
        return Directory.GetFiles(folder);
    }
}
}
