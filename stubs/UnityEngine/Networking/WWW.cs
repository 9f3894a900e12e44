// Stand-in for UnityEngine's WWW (Unity's web download): nothing is fetched here. With the internet reachable a
// download ends at once with a blank placeholder image (as missing art is); offline it ends with an error.
using System;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public readonly string url;
        readonly bool m_online = Application.internetReachability != NetworkReachability.NotReachable;
        public WWW(string url) { this.url = url; if (!m_online) Debug.Log("WWW: no network for " + url); }

        public bool isDone { get { return true; } }
        public string error { get { return m_online ? null : "Cannot resolve destination host"; } }
        public void LoadImageIntoTexture(Texture2D texture) { var blank = new Texture2D(); texture.Resize(blank.width, blank.height); }
        public void Dispose() { }
    }
}
