/*
 * Opens a text file for sequential reading, creating an empty one first if it does not exist, and
 * offers line and whole-text reads that return null once the stream is exhausted.
 */
using System.IO;

namespace BrataRen.Framework.Services.Database
{
    public class LocalFileReader
    {
        protected readonly string m_fileName;
        protected readonly StreamReader m_reader;

        /* Constructors ----------------------------------------------------------*/

        public LocalFileReader(string i_fileName)
        {
            m_fileName = i_fileName;
            if (!File.Exists(m_fileName))
            {
                // Creating an empty file here lets OpenText succeed, so a first run with no saved
                // file reads as end of stream instead of throwing.
                File.CreateText(m_fileName).Close();
            }
            m_reader = File.OpenText(m_fileName);
        }

        /// <summary>
        /// The finalizer closes the reader when Close was not called explicitly.
        /// </summary>
        ~LocalFileReader()
        {
            Close();
        }

        /* Public methods --------------------------------------------------------*/

        public virtual string ReadLine()
        {
            if (m_reader != null && !m_reader.EndOfStream)
            {
                return m_reader.ReadLine();
            }
            else
            {
                return null;
            }
        }

        public virtual string ReadToEnd()
        {
            if (m_reader != null && !m_reader.EndOfStream)
            {
                return m_reader.ReadToEnd();
            }
            else
            {
                // Null, not string.Empty, signals that nothing is left to read.
                return null;
            }
        }

        public void Close()
        {
            if (m_reader != null)
            {
                m_reader.Close();
            }
        }
    }
}
