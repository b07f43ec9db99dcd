/*
 * Logs a `TimeSpan` built from a fixed tick count, then logs the Unix epoch converted to local
 * time with that span added; `Update` does nothing.
 */
using System;
using UnityEngine;

public class TestScripts : MonoBehaviour
{
	void Awake ()
	{
		DateTime start = new DateTime(1970, 1, 1);
		start = TimeZone.CurrentTimeZone.ToLocalTime(start);
		long t = long.Parse("14528488360000000");
		TimeSpan ts = new TimeSpan(t);
		Debug.Log(ts);
		DateTime now = start.Add(ts);
		Debug.Log(now);

	
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
