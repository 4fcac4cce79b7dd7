using System;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// Exception raised by the GameBackendService and its modules.
    /// </summary>
    public class GameBackendServiceException : Exception
    {
        /// <summary>
        /// Raw error data as JSON (if available)
        /// </summary>
        public string rawAsJSON;

        public GameBackendServiceException(string message) : base(message)
        {
        }

        /// <summary>
        /// rawAsJSON stays null when the single-argument constructor is used. The GameSparks
        /// adapters pass the response error JSON here.
        /// </summary>
        public GameBackendServiceException(string i_message, string i_rawAsJSON) : base(i_message)
        {
            rawAsJSON = i_rawAsJSON;
        }
    }
}
