// Part of the plain stand-in for the Unity engine: WWW requests (files and folders for file:// and plain paths, real HTTP otherwise) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false });
        string m_Path;
        byte[] m_Bytes;
        string m_Error;
        volatile bool m_Done;
        AssetBundle m_Bundle;

        public string url { get; private set; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Task.Run(() => Request(postData, headers));
                return;
            }
            m_Path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (File.Exists(m_Path))
            {
                m_Bytes = File.ReadAllBytes(m_Path);
            }
            else if (!Directory.Exists(m_Path))
            {
                m_Error = "Couldn't open file " + m_Path;
            }
            m_Done = true;
        }

        async Task Request(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
                    {
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using HttpResponseMessage response = await s_Client.SendAsync(request);
                m_Bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode)
                {
                    m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            m_Done = true;
        }

        public override bool keepWaiting { get { return !m_Done; } }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress jumps from 0 straight to 1 when the request finishes, while Unity's WWW reports
        /// the fraction downloaded in between.
        /// </summary>
        public float progress { get { return m_Done ? 1 : 0; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

        // A bundle is a folder, so only file requests give one.
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && m_Path != null && m_Error == null)
                {
                    m_Bundle = AssetBundle.LoadFromFile(m_Path);
                }
                return m_Bundle;
            }
        }

        /// <summary>
        /// The hash, version and crc are ignored and nothing is cached, so each call makes a fresh
        /// request, unlike Unity, which keeps a versioned cache and checks the crc.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc = 0) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0) { return new WWW(url); }

        /// <summary>
        /// Dispose does nothing here, so an HTTP request still runs to its end, whereas Unity's
        /// Dispose aborts a download that is still running.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
