/*
 * Payloads passed to GDPR listeners. The base type carries the event kind. One subclass adds an
 * error message, and another adds the old and new consent status plus whether personal information
 * may be collected. Properties can be set only inside this assembly, and each ToString writes the
 * fields for logging.
 */
namespace BrataRen.Framework.Services.Advertising
{
    public class GDPREventData
    {
        public GDPREvent Type { get; internal set; }

        public GDPREventData(GDPREvent type)
        {
            Type = type;
        }

        public override string ToString()
        {
            return $"GDPREvent(Type={Type})";
        }
    }

    public class GDPREventErrorData : GDPREventData
    {
        public string ErrorMessage { get; internal set; }

        public GDPREventErrorData(GDPREvent type, string errorMessage) : base(type)
        {
            ErrorMessage = errorMessage;
        }

        public override string ToString()
        {
            return $"GDPREventErrorData(Type={Type}, ErrorMessage={ErrorMessage})";
        }
    }

    public class GDPREventStatusChangedData : GDPREventData
    {
        public ConsentStatus OldStatus { get; internal set; }
        public ConsentStatus NewStatus { get; internal set; }
        public bool CanCollectPersonalInformation { get; internal set; }

        /// <summary>
        /// The event kind is always ConsentStatusChanged for this payload.
        /// </summary>
        public GDPREventStatusChangedData(ConsentStatus oldStatus, ConsentStatus newStatus, bool canCollectPersonalInformation) : base(GDPREvent.ConsentStatusChanged)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
            CanCollectPersonalInformation = canCollectPersonalInformation;
        }

        public override string ToString()
        {
            return $"GDPREventStatusChangedData(OldStatus={OldStatus}, NewStatus={NewStatus}, CanCollectPersonalInformation={CanCollectPersonalInformation})";
        }
    }
}
