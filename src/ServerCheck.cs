/*
 * Fetches server settings at startup and publishes them in static fields that other code reads.
 * Awake sets defaults, restores a saved manual version and starts Check. Check builds the query
 * from the base url, platform and build version. It retries every 120 s while the request fails or
 * the reply has fewer than eight comma-separated fields. A full reply sets the timestamp,
 * versions, update flag and the other flags, and marks UPDATED.
 */
using UnityEngine;
using System.Collections;
using System;

public class ServerCheck : MonoBehaviour
{
	public static double TS;
	public static bool UPDATED;
	public static float SERVERVER;
	public static float SERVERBUILDVER;
	public static bool NEEDUPDATE;
	//Clients Apple and Xiaomi Manual Version
	public static float MANVER;
	public string url = "https://talvoria.example/app/check.php?a=survival2";
	WaitForSeconds retry = new WaitForSeconds(120f);
	public static string MYIP = string.Empty;
	public static bool CUSTOMLOG = true;
	public static bool GOOGLEREQUIRED = true;

	void Awake()
	{
		UPDATED = false;
		TS = 1072574834d;
		StartCoroutine(Check());
		if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=MANVER")) {
			MANVER = ES2.Load<float>(Definitions.m_CharacterSavePath + "&tag=MANVER");
		}
	}

	/// <summary>
	/// Keeps retrying every 120 s until an answer comes; each attempt adds the platform and
	/// version to the base url.
	/// </summary>
	IEnumerator Check()
	{
		string url = this.url;
		if (Application.platform != RuntimePlatform.Android) {
			url += "&plf=ios";
		}	else {
			// Any non-Android platform reports as ios. On Android, the flags pick the platform
			// value, with google as the default.
			url += Definitions.XIAOMI ? "&plf=xiaomi" : Definitions.AMAZON ? "&plf=amazon"
				: "&plf=google";
		}
		url += "&v=" + Definitions.BuildVersion;

		WWW hs_get = new WWW(url);
		yield return hs_get;
		if (hs_get.error != null) {
			yield return retry;
			// Each retry is a new coroutine; this one then continues to Dispose and ends.
			StartCoroutine(Check());
		}	else if ((hs_get.text.Length <= 0) || (hs_get.text == string.Empty) || hs_get.text.Split(","[0]).Length < 8) {
			yield return retry;
			StartCoroutine(Check());
		}	else {
			string[] rows = hs_get.text.Split(","[0]);
			TS = int.Parse(rows[0]);
			SERVERVER = float.Parse(rows[1], System.Globalization.CultureInfo.InvariantCulture);
			NEEDUPDATE = (int.Parse(rows[2]) == 1) ? true : false;
			SERVERBUILDVER = float.Parse(rows[3], System.Globalization.CultureInfo.InvariantCulture);
			UPDATED = true;
			PlayerPrefs.SetInt("dds", int.Parse(rows[4]));
			if (NEEDUPDATE) {
				// The value is saved only when an update is required, so MANVER keeps the last
				// required build version across launches.
				ES2.Save<float>(SERVERBUILDVER, Definitions.m_CharacterSavePath + "&tag=MANVER");
			}
			MYIP = rows[5];
			CUSTOMLOG = (int.Parse(rows[6]) == 1) ? true : false;
			GOOGLEREQUIRED = (int.Parse(rows[7]) == 1) ? true : false;
		}
		hs_get.Dispose();
	}

}
