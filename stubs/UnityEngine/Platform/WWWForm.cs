// Stand-in for UnityEngine (the Unity engine): WWWForm, POST fields sent url-encoded, or as multipart/form-data when it holds binary data.
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = "file.dat", string mimeType = "application/octet-stream")
        {
            files.Add((fieldName, contents ?? new byte[0], fileName, mimeType));
        }

        internal HttpContent Content()
        {
            if (files.Count == 0)
            {
                return new FormUrlEncodedContent(fields);
            }
            MultipartFormDataContent m = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in fields)
            {
                m.Add(new StringContent(f.Value), f.Key);
            }
            foreach (var f in files)
            {
                ByteArrayContent b = new ByteArrayContent(f.data);
                b.Headers.ContentType = new MediaTypeHeaderValue(f.mime);
                m.Add(b, f.field, f.file);
            }
            return m;
        }
    }
}
