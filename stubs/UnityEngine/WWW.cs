// Stand-in for the Unity engine's WWW: a GET through UnityWebRequest (real HTTP through System.Net.Http),
// waited on by yielding it in a coroutine. error is null on success, as Unity's.
using System;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_Request;

        public WWW(string url)
        {
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public bool isDone { get { return m_Request.isDone; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? m_Request.error : null; } }
        public byte[] bytes { get { return isDone ? m_Request.downloadHandler.data ?? new byte[0] : new byte[0]; } }

        /// <summary>A new texture holding the downloaded image, as Unity's (8x8 where it is not an image).</summary>
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }

        public void Dispose() { m_Request.Dispose(); }
    }

    /// <summary>Stand-in for Unity's Ping: no packet is sent; the ping answers at once while
    /// Application.internetReachability says the network is reachable, and never while it is not.</summary>
    public sealed class Ping
    {
        readonly bool m_Reachable;
        public Ping(string address) { ip = address; m_Reachable = Application.internetReachability != NetworkReachability.NotReachable; }
        public string ip { get; }
        public bool isDone { get { return m_Reachable; } }
    }
}
