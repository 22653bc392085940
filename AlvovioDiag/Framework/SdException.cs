/*
 * Builds multi-line text giving where an exception was caught, with its source, message and stack
 * trace.
 */
using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
	public class SdException
	{
		public static string Message(string caughtIn, System.Exception ex)
		{
			string temp = Environment.NewLine;;
			return string.Format("Exception Caught in: {1}{0}Exception source: {2}{0}Exception Message: {3}{0}Stack Trace:{0}{4}", temp, caughtIn, ex.Source, ex.Message, ex.StackTrace);
		}
	}
}
