using System;
using System.Threading.Tasks;
using Nakama;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends {
    /// <summary>
    /// The Nakama connection of the friends and cloud-save features: the client, the session (device
    /// authentication with the player's user id, token kept in PlayerPrefs) and the player's account.
    /// The server is the given profile; the settings (environment variables) MD_NAKAMA_URL (scheme, host
    /// and port) and MD_NAKAMA_SERVER_KEY override it (to point at a local server).
    /// </summary>
    public class GGNakamaSessionApi {
        public class ServerProfile {
            public string host;
            public int port;
            public bool isSecure;
            public string serverKey;
        }

        private const string SESSION_TOKEN_PREF = "nakama_session_token";
        private const string REFRESH_TOKEN_PREF = "nakama_refresh_token";

        public event Action<GGNakamaSessionApi> OnAuthenticate;

        public IClient client { get; private set; }
        public ISession session { get; private set; }
        public IApiAccount account { get; private set; }

        public bool isAuthenticated {
            get { return session != null && account != null && !session.HasExpired(DateTime.UtcNow); }
        }

        private Task<bool> _authenticating;

        public GGNakamaSessionApi(ServerProfile profile) {
            Uri url;
            Uri.TryCreate(Environment.GetEnvironmentVariable("MD_NAKAMA_URL") ?? "", UriKind.Absolute, out url);
            string key = Environment.GetEnvironmentVariable("MD_NAKAMA_SERVER_KEY");

            client = new Client(
                url != null ? url.Scheme : (profile.isSecure ? "https" : "http"),
                url != null ? url.Host : profile.host,
                url != null ? url.Port : profile.port,
                string.IsNullOrEmpty(key) ? profile.serverKey : key);
        }

        /// <summary>
        /// Signs in (restoring the saved session when still valid), loads the account and raises OnAuthenticate.
        /// Concurrent calls share one attempt.
        /// </summary>
        public Task<bool> Authenticate() {
            if (_authenticating == null || _authenticating.IsCompleted) {
                _authenticating = AuthenticateInternal();
            }
            return _authenticating;
        }

        private async Task<bool> AuthenticateInternal() {
            try {
                string savedToken = PlayerPrefs.GetString(SESSION_TOKEN_PREF, null);
                ISession restored = string.IsNullOrEmpty(savedToken) ? null : Session.Restore(savedToken, PlayerPrefs.GetString(REFRESH_TOKEN_PREF, null));
                if (restored != null && !restored.HasExpired(DateTime.UtcNow.AddMinutes(1))) {
                    session = restored;
                } else {
                    string deviceId = GGServices.GetUserService().GetUserID();
                    session = await client.AuthenticateDeviceAsync(deviceId);
                    PlayerPrefs.SetString(SESSION_TOKEN_PREF, session.AuthToken);
                    PlayerPrefs.SetString(REFRESH_TOKEN_PREF, session.RefreshToken);
                    PlayerPrefs.Save();
                }

                account = await client.GetAccountAsync(session);
            } catch (ApiResponseException e) when (e.StatusCode == 401 && PlayerPrefs.HasKey(SESSION_TOKEN_PREF)) {
                // the server refuses the saved session (account gone, key changed): sign in again with the device
                Invalidate();
                return await AuthenticateInternal();
            } catch (Exception e) {
                Debug.LogWarning("[Nakama] Authentication failed: " + e.Message);
                session = null;
                account = null;
                return false;
            }

            OnAuthenticate?.Invoke(this);
            return true;
        }

        /// <summary>
        /// Forgets the session (logout); the next Authenticate signs in again.
        /// </summary>
        public void Invalidate() {
            session = null;
            account = null;
            PlayerPrefs.DeleteKey(SESSION_TOKEN_PREF);
            PlayerPrefs.DeleteKey(REFRESH_TOKEN_PREF);
            PlayerPrefs.Save();
        }
    }
}
