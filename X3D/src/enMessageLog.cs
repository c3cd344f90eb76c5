/*
 * Keeps two static logs, one for errors and one for debug tracing. Each log is an instance that
 * wraps an ASCII StreamWriter, which overwrites its file when it is created. Every entry is a
 * separator line followed by the message, written under a lock on the instance and flushed at
 * once. Creating a log disposes any earlier log of the same kind.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

namespace X3D
{
	public class enMessageLog : enDisposableObject
	{
		#region Static Methods

		public static void WriteError(string msg, Exception ex)
		{
			// A non-null exception adds its full ToString text on the line after the message.
			if (ex == null)
				errorLog.Write(msg);
			else
				errorLog.Write(String.Format("{0}\r\n{1}", msg, ex.ToString()));
		}

		public static void Trace(string msg)
		{
			// Nothing is traced until CreateDebugLog has run, and tracing writes synchronously.
			if (debugLog != null)
				debugLog.Write(msg, false);
		}

		public static void CreateDebugLog(string filename)
		{
			if (debugLog != null)
				debugLog.Dispose();
			
			debugLog = new enMessageLog(filename);
		}

		internal static void CreateErrorLog(string filename)
		{
			if (errorLog != null)
				errorLog.Dispose();

			errorLog = new enMessageLog(filename);
		}

		internal static void DestroyLogs()
		{
			enHelpers.SafeDispose(errorLog);
			enHelpers.SafeDispose(debugLog);
		}

		private static enMessageLog errorLog = null;
		private static enMessageLog debugLog = null;

		#endregion

		#region Private Static Methods

		private delegate void WriteDelegate(string msg, DateTime timeStamp);

		#endregion

		#region Construcion

		public enMessageLog(string filename)
		{
			m_filename = filename;
			// The folder of the full path is created first, so a log can open in a folder that
			// does not exist yet.
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
			m_writer = new StreamWriter(filename, false, System.Text.Encoding.ASCII);
		}
		
		#endregion
		
		#region Methods

		public void Write(string msg)
		{
			Write(msg, DateTime.Now);
		}
		public void Write(string msg, bool async)
		{
			if (async)
			{
				WriteDelegate func = new WriteDelegate(Write);
				// BeginInvoke queues the private Write on a thread-pool thread and returns without
				// waiting. The lock in that method keeps entries from interleaving.
				func.BeginInvoke(msg, DateTime.Now, null, null);
			}
			else
			{
				Write(msg, DateTime.Now);
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_writer != null)
					m_writer.Close();
			}

			base.Dispose (disposing);
		}

		#endregion

		#region Implementation

		private void Write(string msg, DateTime timeStamp)
		{
			lock (this)
			{
				try
				{
					m_writer.WriteLine("******************************************************************");
                    m_writer.WriteLine(msg);
				}
				finally
				{
					// Flushing in finally writes each entry to disk even if a WriteLine throws.
					m_writer.Flush();
				}
			}
		}

		#endregion

		#region Fields

		private string m_filename = null;
		private StreamWriter m_writer = null;

		#endregion
	}
}
