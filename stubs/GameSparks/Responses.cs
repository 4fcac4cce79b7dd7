// Stand-in for GameSparks.Api.Responses of the GameSparks SDK for Unity: a response JSON with its "error" object
// (Errors, HasErrors) and the "scriptData" that cloud code sets (ScriptData).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class GSTypedResponse
    {
        public GSTypedResponse(GSData data) { BaseData = data ?? new GSData(); }

        public GSData BaseData { get; private set; }
        public string JSONString { get { return BaseData.JSON; } }
        public GSData Errors { get { return BaseData.GetGSData("error"); } }
        public bool HasErrors { get { return BaseData.ContainsKey("error"); } }
        public GSData ScriptData { get { return BaseData.GetGSData("scriptData"); } }
    }

    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data) { }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data) { }
    }
}
