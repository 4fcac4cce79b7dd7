namespace BrataRen.Framework.Services.Instogram
{
    /// <summary>
    /// Moderation service: reporting other players and the player's own report / ban state.
    /// </summary>
    public interface IInstogramService : IService
    {
        /// <summary>The reasons a player can pick when reporting another.</summary>
        ReportReason[] GetReportReasons();

        /// <summary>Reports a player (by user id) for the given reason; language is the reporter's.</summary>
        void SubmitReport(string i_reportedUserID, ReportReason i_reason, string i_language);

        /// <returns>false when this player was already reported by us</returns>
        bool CanReport(string i_userID);

        /// <summary>Tells the backend the player has seen the report / ban notice.</summary>
        void SetUserInformed();

        /// <summary>The player's own report / ban state as read at start; null until it is in.</summary>
        UserStateData GetUserState();
    }
}
