/*
 * Reads back values in the layout GGBinaryWriter produces, from a file or a byte array, through a
 * BinaryReader. Read<T> picks the reader call from the requested type, and ReadList<T> expects a
 * one-byte marker and an Int32 count before the elements. Callers must read types in the same
 * order they were written.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class GGBinaryReader : System.IDisposable
{
    private BinaryReader reader;

    /// <summary>
    /// FileMode.Open throws if the file is missing; the stream is closed along with the reader in
    /// Dispose.
    /// </summary>
    public GGBinaryReader(string path)
    {
        FileStream stream = File.Open(path, FileMode.Open);
        reader = new BinaryReader(stream);
    }

    public GGBinaryReader(byte[] data)
    {
        Stream stream = new MemoryStream(data);
        reader = new BinaryReader(stream);
    }

    /// <summary>
    /// Only the types below are supported: Vector3 is read as three floats x, y, z, and any other
    /// type throws NotImplementedException.
    /// </summary>
    public T Read<T>()
    {
        var type = typeof(T);
        if (type == typeof(int)) return (T)(object)reader.ReadInt32();
        if (type == typeof(long)) return (T)(object)reader.ReadInt64();
        if (type == typeof(ulong)) return (T)(object)reader.ReadUInt64();
        if (type == typeof(float)) return (T)(object)reader.ReadSingle();
        if (type == typeof(string)) return (T)(object)reader.ReadString();
        if (type == typeof(bool)) return (T)(object)reader.ReadBoolean();

        // Unity

        if (type == typeof(Vector3))
        {
            float x = reader.ReadSingle(), y = reader.ReadSingle(), z = reader.ReadSingle();
            return (T)(object)new Vector3(x, y, z);
        }

        // Not implemented

        throw new System.NotImplementedException($"Cannot read type {type}. It's not yet implemented.");
    }

    /// <summary>
    /// The marker byte is skipped without being checked. For two strings the layout is the marker,
    /// the count 2, then two length-prefixed strings; a count of 0 returns an empty list.
    /// </summary>
    public List<T> ReadList<T>()
    {
        List<T> l = new List<T>();

        // We should always be serializing as a list.
        reader.ReadByte();

        int count = reader.ReadInt32();
        for (int i = 0; i < count; ++i)
        {
            l.Add(Read<T>());
        }

        return l;
    }

    /// <summary>
    /// Closes the reader and its stream; any later read fails because reader is null.
    /// </summary>
    public void Dispose()
    {
        reader.Close();
        reader = null;
    }
}
