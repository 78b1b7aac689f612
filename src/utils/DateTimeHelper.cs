/*
 * Converts Unix timestamps in seconds or milliseconds to a DateTime, either as UTC or converted to
 * the machine's local time.
 */
using System;

namespace quarefen.utils
{
	public static class DateTimeHelper
	{
		public static DateTime TimestampToDateTime(double timestamp)
		{
			// Kind is Utc so that ToLocalTime shifts the value; e.g. 90 gives 00:01:30 past the
			// epoch, and values beyond DateTime's range throw.
			DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
			dateTime = dateTime.AddSeconds(timestamp);
			return dateTime;
		}

		public static DateTime TimestampMillisecondsToDateTime(double timestamp)
		{
			DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
			dateTime = dateTime.AddMilliseconds(timestamp);
			return dateTime;
		}

		public static DateTime TimestampToLocalDateTime(double timestamp)
		{
			return TimestampToDateTime(timestamp).ToLocalTime();
		}

		public static DateTime TimestampMillisecondsToLocalDateTime(double timestamp)
		{
			return TimestampMillisecondsToDateTime(timestamp).ToLocalTime();
		}

	}
}
