/*
 * Opens a text file for writing and writes lines to it, flushing after each write.
 */
using System.IO;

namespace BrataRen.Framework.Services.Database
{
    public class LocalFileWriter
    {
        private readonly string m_fileName;
        protected readonly StreamWriter m_writer;

        /* Constructors ----------------------------------------------------------*/

        public LocalFileWriter(string i_fileName)
        {
            m_fileName = i_fileName;
            // CreateText truncates an existing file, so constructing a writer erases whatever the
            // file held before.
            m_writer = File.CreateText(m_fileName);
            // AutoFlush puts each line on disk as it is written, without waiting for Close.
            m_writer.AutoFlush = true;
        }

        ~LocalFileWriter()
        {
            Close();
        }

        /* Public methods --------------------------------------------------------*/

        public virtual void WriteLine(string i_line)
        {
            m_writer.WriteLine(i_line);
        }

        public void Close()
        {
            m_writer.Close();
        }
    }
}
