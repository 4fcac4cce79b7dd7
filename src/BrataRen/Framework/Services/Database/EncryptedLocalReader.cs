/*
 * Reads a text file that holds one Base64 ciphertext per line, decrypting each line before
 * returning it.
 */
namespace BrataRen.Framework.Services.Database
{
    public class EncryptedLocalReader : LocalFileReader
    {
        private readonly Crypter _crypter;

        /* Constructors ----------------------------------------------------------*/

        public EncryptedLocalReader(string i_fileName, string i_key, byte[] i_iv) : base(i_fileName)
        {
            _crypter = new Crypter(i_key, i_iv);
        }

        /* Public methods --------------------------------------------------------*/

        public override string ReadLine()
        {
            // Returns null at end of stream like the base reader, while a blank stored line
            // decrypts to string.Empty.
            if (!m_reader.EndOfStream)
            {
                string encryptedLine = m_reader.ReadLine();
                return _crypter.decrypt(encryptedLine);
            }
            else
            {
                return null;
            }
        }
    }
}
