// Stand-in for GameSparks.Api.Requests of the GameSparks SDK for Unity: requests built as JSON (JSONData) and sent
// through GS.Handler; the response comes back to the callback given to Send.
using System;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse
    {
        protected GSTypedRequest(string requestClass)
        {
            JSONData = new GSRequestData();
            JSONData.Add("@class", requestClass);
        }

        public GSRequestData JSONData { get; private set; }

        protected abstract TResponse Build(GSData response);

        public void Send(Action<TResponse> callback)
        {
            GS.Send(JSONData, data =>
            {
                TResponse response = Build(data);
                OnResponse(response);
                if (callback != null) callback(response);
            });
        }

        protected virtual void OnResponse(TResponse response) { }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base(".LogEventRequest") { }

        public LogEventRequest SetEventKey(string eventKey)
        {
            JSONData.Add("eventKey", eventKey);
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, string value)
        {
            JSONData.Add(key, value);
            return this;
        }

        protected override LogEventResponse Build(GSData response) { return new LogEventResponse(response); }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest")
        {
            JSONData.Add("deviceId", GS.Instance.GSPlatform.DeviceId);
            JSONData.Add("deviceOS", GS.Instance.GSPlatform.DeviceOS);
        }

        protected override AuthenticationResponse Build(GSData response) { return new AuthenticationResponse(response); }

        protected override void OnResponse(AuthenticationResponse response)
        {
            if (!response.HasErrors) GS.Authenticated = true;
        }
    }
}
