/*
 * Logging entry points marked Conditional on APILOG, so calls compile away unless that symbol is
 * defined, and every method body is empty.
 */
using System.Diagnostics;

namespace Lambda
{
    public static class APILog
    {
		[Conditional("APILOG")]
		public static void Log(string message)
		{

		}

		[Conditional("APILOG")]
		public static void LogR(string message)
		{

		}

		[Conditional("APILOG")]
		public static void LogB(string message)
		{

		}

		[Conditional("APILOG")]
		public static void LogM(string message)
		{

		}

		[Conditional("APILOG")]
		public static void LogG(string message)
		{

		}
	}
}
