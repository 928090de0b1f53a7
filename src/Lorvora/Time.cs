/*
 * Gives the Unix epoch and the current UTC time in whole seconds since then.
 */
using System;

namespace Lorvora
{
	public class Time
	{
		private static DateTime _epochStart = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public static DateTime epochStart {
			get { return _epochStart; }
		}
		
		public static long epochTimeNow {
			get { return (long)(DateTime.UtcNow - epochStart).TotalSeconds; }
		}
	}
}
