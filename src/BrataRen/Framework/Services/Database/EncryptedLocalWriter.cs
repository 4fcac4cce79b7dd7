/*
 * Writes lines encrypted, producing the one-ciphertext-per-line format the encrypted reader
 * expects.
 */
namespace BrataRen.Framework.Services.Database
{
    public class EncryptedLocalWriter : LocalFileWriter
    {
        private readonly Crypter _crypter;

        /* Constructors ----------------------------------------------------------*/

        public EncryptedLocalWriter(string i_fileName, string i_key, byte[] i_iv) : base(i_fileName)
        {
            _crypter = new Crypter(i_key, i_iv);
        }

        /* Public methods --------------------------------------------------------*/

        public override void WriteLine(string i_line)
        {
            // Base64 output holds no line breaks, so each plaintext line stays one stored line.
            m_writer.WriteLine(_crypter.encrypt(i_line));
        }
    }
}
