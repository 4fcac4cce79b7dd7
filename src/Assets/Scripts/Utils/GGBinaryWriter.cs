/*
 * Writes numbers, bools, strings, Vector3 values and string lists through a BinaryWriter in the
 * layout GGBinaryReader reads back.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class GGBinaryWriter : System.IDisposable
{

    /// <summary>
    /// Public, so callers can also write through it directly.
    /// </summary>
    public BinaryWriter writer;

    /// <summary>
    /// FileMode.Create creates the file or truncates an existing one.
    /// </summary>
    public GGBinaryWriter(string path)
    {
        FileStream stream = File.Open(path, FileMode.Create);
        writer = new BinaryWriter(stream);
    }
    
    /// <summary>
    /// Dispose still closes the wrapped writer and its stream.
    /// </summary>
    public GGBinaryWriter(BinaryWriter writer)
    {
        this.writer = writer;
    }

    public void Dispose()
    {
        writer.Close();
        writer = null;
    }

    /// <summary>
    /// Layout is an sbyte 0 marker, an Int32 count, then each string, which is exactly what
    /// ReadList&lt;string&gt; consumes.
    /// </summary>
    public void Write(List<string> data)
    {
        Write((sbyte)0);
        Write(data.Count);
        foreach (string str in data)
        {
            Write(str);
        }
    }

    /// <summary>
    /// The x, y, z order matches Read&lt;Vector3&gt;.
    /// </summary>
    public void Write(Vector3 data)
    {
         Write(data.x);
         Write(data.y);
         Write(data.z);
    }

    public void Write(sbyte data)
    {
        writer.Write(data);
    }

    /// <summary>
    /// BinaryWriter puts a length prefix before the string, which BinaryReader.ReadString expects.
    /// </summary>
    public void Write(string data)
    {
        writer.Write(data);
    }

    public void Write(float data)
    {
        writer.Write(data);
    }

    public void Write(long data)
    {
        writer.Write(data);
    }

    public void Write(ulong data)
    {
        writer.Write(data);
    }

    public void Write(int data)
    {
        writer.Write(data);
    }

    public void Write(bool data)
    {
        writer.Write(data);
    }

    /// <summary>
    /// Flushes buffered bytes to the stream without closing it.
    /// </summary>
    public void Save(bool sequential)
    {
        writer.Flush();
    }
}
