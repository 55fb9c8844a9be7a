/*
 * Turns the time left until a date, measured from local now, into whole seconds plus two-digit
 * day, hour, minute and second strings.
 */
using UnityEngine;

using System;


public class TimerUtility {

	public TimerUtility ()
	{
	
	}


	public static TimeStamp GetTimeRemaining(DateTime date)
	{
		DateTime now = DateTime.Now;
		
		TimeSpan s = date.Subtract(now);

		TimeStamp stamp = new TimeStamp();

		stamp.timeRemaining = (int)s.TotalSeconds;


		// Each unit is truncated and the larger units are subtracted first, e.g. 1 day 2 hours 3
		// minutes 4 seconds gives 01, 02, 03 and 04, while a past date gives 00 for all four.
		int d = (int)s.TotalDays;
		if(d > 9)
			stamp.days = d.ToString();
		else if(d > 0)
			stamp.days = "0" + d;
		else
			stamp.days = "00";

		int h = (int)(s.TotalHours - 24 * d);
		if(h > 9)
			stamp.hours = h.ToString();
		else if(h > 0)
			stamp.hours = "0" + h;
		else
			stamp.hours = "00";

		int m = (int)(s.TotalMinutes - (24 * 60 * d + 60 * h));
		if(m > 9)
			stamp.minutes = m.ToString();
		else if(m > 0)
			stamp.minutes = "0" + m;
		else
			stamp.minutes = "00";

		int sec = (int)(s.TotalSeconds - (24 * 60 * 60 * d + 60 * 60 * h + 60 * m));
		if(sec > 9)
			stamp.seconds = sec.ToString();
		else if(sec > 0)
			stamp.seconds = "0" + sec;
		else
			stamp.seconds = "00";

		return stamp;
	}
}
