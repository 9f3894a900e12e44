// Stand-in for UnityEngine's WWW (Unity's web download): this machine has no network, so a download ends at once
// with an error, as a real one does when the device is offline.
using System;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public readonly string url;
        public WWW(string url) { this.url = url; Debug.Log("WWW: no network for " + url); }

        public bool isDone { get { return true; } }
        public string error { get { return "Cannot resolve destination host"; } }
        public void LoadImageIntoTexture(Texture2D texture) { }
        public void Dispose() { }
    }
}
