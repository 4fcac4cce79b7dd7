namespace BrataRen.Framework.Services.Verification
{
    /// <summary>
    /// Why a receipt was not verified.
    /// </summary>
    public class VerificationError
    {
        public VerificationErrorType type;
        public string message;

        public VerificationError(VerificationErrorType i_type, string i_message)
        {
            type = i_type;
            message = i_message;
        }
    }
}
