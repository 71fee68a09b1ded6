/*
 * Collects crash reports: initialize hooks the app domain's unhandled-exception event, whose
 * handler reports the exception and then saves game status. Each report is a KMLWriter record of
 * device and session properties, optional caller data and a capped stack trace, sent as a string
 * only once loading has passed.
 */
using System;
using System.IO;
using TordeNo;
using Microsoft.Xna.Framework;
using System.Text;

namespace Snippets
{
	static class CrashReportHelper
	{
		
		public static void initialize()
		{
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
		}

		/// <summary>
		/// Reporting comes first so the report is built even if saving the game status then throws.
		/// The cast yields null for non-Exception objects, which reportUnhandledException accepts.
		/// </summary>
		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception ex = e.ExceptionObject as Exception;
			CrashReportHelper.reportUnhandledException(ex);
            TordeNo.g.mainFSM.saveGameStatus();
		}
		
        public delegate void AddExtraDataToCrashReport(KMLWriter kml);

        /// <summary>
        /// When loadPassed is false the record is built and then discarded.
        /// </summary>
        public static void reportUnhandledException(Exception ex, string message = "", AddExtraDataToCrashReport extraReportFunc = null)
		{
			string stackTrace;
            MemoryStream ms = new MemoryStream();
            KMLWriter kml = new KMLWriter(ms);
            kml.writeProperty("versio", TordeNo.g.packageVersion);
            kml.writeProperty("hw", PlatformInfo.getPlatform().ToString());
            kml.writeProperty("uid", TordeNo.g.cfg.onlineID);
            kml.writeProperty("timestamp", ServerTime.getServerTimeAsSQLString());
            kml.writeProperty("customAppString", MainFSM.getCrashAppString());
            kml.writeProperty("secondsRunning", TordeNo.g.tordeNoTime.totalMilis / 1000);
            kml.writeProperty("activations", XNAMain.instance.activations);
			kml.writeProperty("man", PlatformInfo.getPhoneManufacturer());
			kml.writeProperty("dev", PlatformInfo.getPhoneModel());
			kml.writeProperty("os", PlatformInfo.getOSVersion());
			
            // Caller data lands after the standard properties and before the stack trace.
            if (extraReportFunc != null)
            {
                extraReportFunc(kml);
            }
			
			stackTrace = message + "\n";
            if (ex != null)
            {
                stackTrace += getStackTrace(ex);
            }

			// Traces over 20000 characters are cut to their first 19999, so a 25000-character
			// trace sends 19999.
			if (stackTrace.Length > 20000) {
				stackTrace = stackTrace.Substring(0, 19999);
			}

            kml.writeBinaryProperty("stackTrace", Encoding.UTF8.GetBytes(stackTrace));

            var send = ms.ToArray();
            var bytesAsString = System.Text.Encoding.UTF8.GetString(send, 0, send.Length);
            if (TordeNo.g.loadPassed)
            {
                TordeNo.Networking.NetSend.logCrash(bytesAsString);
            }
		}

		/// <summary>
		/// Message, CRLF, then the trace text; a null exception gives an empty string.
		/// </summary>
		public static string getStackTrace(Exception e)
		{
			var stackTrace = "";
			if (e != null)
			{
				stackTrace = stackTrace + e.Message + "\r\n";
			}
			if (e != null)
			{
				stackTrace += e.StackTrace;
			}
			return stackTrace;
		}
		
		/// <summary>
		/// With no exception, StackTrace(1) skips this method's own frame; each frame becomes "at
		/// Module.Type.Method", plus the IL offset in hex when known, e.g. 26 gives (0x1a).
		/// </summary>
		private static string getStackTraceFromExceptionOrCurrentLocation(Exception e)
		{
			var stackTrace = "";
			var fileAndLine = "";
			System.Diagnostics.StackTrace trace;
			if (e == null)
			{
				trace = new System.Diagnostics.StackTrace(1);
			}
			else
			{
				trace = new System.Diagnostics.StackTrace(e);			
			}
			foreach(System.Diagnostics.StackFrame frame in trace.GetFrames())
			{
				fileAndLine = "at " + frame.GetMethod().Module.Name + "." + frame.GetMethod().ReflectedType.Name + "." + frame.GetMethod().Name;
				
				if (frame.GetILOffset() != System.Diagnostics.StackFrame.OFFSET_UNKNOWN)
				{
					fileAndLine += "  (0x" + frame.GetILOffset().ToString("x") + ")";
				}
				stackTrace += fileAndLine + "\r\n";
			}
			
			return stackTrace;
		}
	}
}
