/*
 * Starts and stops one background thread that runs MMSimpleHttpServer.StartWebInterface, and holds
 * static settings alongside it: a port and two callbacks, one for page requests and one for
 * submitted data. HttpStarted is the switch. The thread handle is the only record that the server
 * is running, and stopping goes through the shared ShouldStop flag.
 */
using System.Text;
using System.Collections.Generic;
using System.Threading;

namespace MilaVia.Dialogs
{
    public class MMWebInterface
    {
        private static Thread httpThread = null;
        /// <summary>
        /// Default port; the setter stores any value without checks.
        /// </summary>
        private static int httpPort = 80;

        public class HttpParameter
        {
            public readonly string ParameterName;
            public readonly string ParameterValue;

            public HttpParameter(string parameterName, string parameterValue)
            {
                ParameterName = parameterName;
                ParameterValue = parameterValue;
            }
        }

        public class HttpParameters : List<HttpParameter>
        {
            public HttpParameters() { }

            public void Add(string parameterName, string parameterValue)
            {
                HttpParameter parameter = new HttpParameter(parameterName, parameterValue);
                this.Add(parameter);
            }

            /// <summary>
            /// Returns the first parameter whose name matches exactly, case included, or null. Add
            /// allows duplicate names.
            /// </summary>
            public HttpParameter Find(string parameterName)
            {
                foreach (HttpParameter parameter in this)
                    if (parameter.ParameterName == parameterName) return parameter;
                return null;
            }
        }

        /// <summary>
        /// Static callbacks shared by all callers; they stay null until a caller assigns them.
        /// </summary>
        public delegate bool OnGetRequestedWebPage(string pageName, StringBuilder page);
        public static OnGetRequestedWebPage GetRequestedWebPage;

        public delegate bool OnSetWebPageData(string pageName, HttpParameters parameters);
        public static OnSetWebPageData SetWebPageData;

        public static bool HttpStarted
        {
            get
            {
                return httpThread != null;
            }
            set
            {
                // Setting true while a thread exists, or false while none does, changes nothing.
                if (value && httpThread == null)
                {
                    // The flag is cleared before the new thread starts, so the thread does not
                    // stop at once.
                    lock (MMSimpleHttpServer.ShouldStopFlag)
                    {
                        MMSimpleHttpServer.ShouldStop = false;
                    }
                    httpThread = new Thread(new ThreadStart(MMSimpleHttpServer.StartWebInterface));
                    httpThread.Start();
                }
                // Stopping raises ShouldStop and waits for the thread to end (it checks the flag
                // once a second), so a start that follows cannot clear the flag before it is seen.
                if (!value && httpThread != null)
                {
                    lock (MMSimpleHttpServer.ShouldStopFlag)
                    {
                        MMSimpleHttpServer.ShouldStop = true;
                    }
                    // Join blocks the caller until the server thread returns.
                    httpThread.Join();
                    httpThread = null;
                }
            }
        }

        public static int HttpPort
        {
            get
            {
                return httpPort;
            }
            set
            {
                httpPort = value;
            }
        }
    }
}
