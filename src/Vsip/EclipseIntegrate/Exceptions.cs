using System;
using System.IO;
using System.Windows.Forms;

namespace Vsip.EclipseIntegrate
{
    /// <summary>
    /// Static class to deal with Exceptions and Errors
    /// </summary>
    static class Exceptions
    {
        /// <summary>
        /// Log a warning
        /// </summary>
        internal static void  Warning(Exception e)
        {
            WriteErrorDetailsToLog(e.ToString());
         }

        /// <summary>
        /// Report an unexpected exception.
        /// </summary>
        internal static void  Error(Exception e)
        {
			WriteErrorDetailsToLog(e.ToString());
		}

        /// <summary>
        /// Report when an "assert" fails
        /// </summary>
        internal static void Assert(bool ExpectedValue)
        {
			// Only a false value is logged, and the current stack trace is recorded in place of an
			// exception.
			if (!ExpectedValue)
			{
				WriteErrorDetailsToLog ("Assert failure: " + Environment.StackTrace);
			}
        }

        /// <summary>
        /// Write to the error log and return the full path of the file
        /// </summary>
        private static string WriteErrorDetailsToLog(string ErrorDetails)
        {
            try
            {
				// Save a log in the Document and Settings directory
				string strErrorLogDir = System.Environment.GetFolderPath (
						Environment.SpecialFolder.ApplicationData);
				strErrorLogDir += @"/Soltavex Systems/EclipseIntegrate/";
				Directory.CreateDirectory (strErrorLogDir);

                String path = strErrorLogDir + @"/ErrorLog.txt";
                // The writer is opened in overwrite mode, so each call replaces the file and the
                // log only ever holds the most recent error.
                StreamWriter sr = new System.IO.StreamWriter(path);
                sr.Write(ErrorDetails);
                sr.Close();

                return path;
            }
            catch (Exception)
            {
                // Logging failures are swallowed so that reporting an error can never raise a
                // second one; an empty string means nothing was written.
                return "";
            }
        }
    }
}
