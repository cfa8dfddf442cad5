// Stand-in for Easy Save 2's ES2Web and ES2Settings: uploads raw save data through WWW.
using System.Collections;
using UnityEngine;

public class ES2Settings
{
    public bool encrypt;
    public string webPassword;
    public string webUsername;
    public string webFilename;
    public string tag;
}

public class ES2Web
{
    public ES2Settings settings = new ES2Settings();

    readonly string url;

    public ES2Web(string url)
    {
        this.url = url;
    }

    public IEnumerator UploadRaw(byte[] data)
    {
        WWWForm form = new WWWForm();
        form.AddField("mode", "uploadraw");
        form.AddField("webusername", settings.webUsername ?? "");
        form.AddField("webpassword", settings.webPassword ?? "");
        form.AddField("webfilename", settings.webFilename ?? "");
        form.AddField("tag", settings.tag ?? "");
        form.AddBinaryData("data", data, settings.webFilename ?? "data");
        WWW www = new WWW(url, form);
        yield return www;
        // A failure is only logged. Callers get no error state to read, unlike ES2Web's isError
        // and error fields.
        if (www.error != null)
        {
            Debug.LogWarning("ES2Web upload failed: " + www.error);
        }
    }
}
