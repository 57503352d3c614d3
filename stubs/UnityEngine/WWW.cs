// Stand-in for the Unity engine, written for this project from how its scripts call it: web
// requests and asset bundles. A request goes out through WebClient (which honours http_proxy) and
// its result is there from the next frame on; a bundle is the bytes of its file.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly NameValueCollection Fields = new NameValueCollection();

        public void AddField(string fieldName, string value)
        {
            Fields.Add(fieldName, value);
        }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int _frame;
        byte[] _bytes;

        public string error { get; private set; }
        public AssetBundle assetBundle { get; private set; }

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            _frame = Time.frameCount;
            try
            {
                using (var client = new WebClient())
                    _bytes = form == null ? client.DownloadData(url) : client.UploadValues(url, form.Fields);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        WWW(string url, byte[] bytes, string error)
        {
            _frame = Time.frameCount;
            _bytes = bytes;
            this.error = error;
            if (error == null)
                assetBundle = new AssetBundle(url);
        }

        public bool isDone { get { return Time.frameCount > _frame; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string text { get { return _bytes == null ? string.Empty : Encoding.UTF8.GetString(_bytes); } }

        /// <summary>
        /// Loads a bundle from a file:// address; a missing or empty file gives an error and no
        /// bundle.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            var path = new Uri(url).LocalPath;
            if (!File.Exists(path))
                return new WWW(url, null, "Cannot load file " + path);
            var bytes = File.ReadAllBytes(path);
            return new WWW(url, bytes, bytes.Length == 0 ? "Failed to decompress data for the AssetBundle '" + url + "'." : null);
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s);
        }

        public void Dispose()
        {
        }
    }

    public sealed class AssetBundle : Object
    {
        internal AssetBundle(string name)
        {
            this.name = name;
        }

        public Object[] LoadAllAssets()
        {
            return new Object[] { this };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
