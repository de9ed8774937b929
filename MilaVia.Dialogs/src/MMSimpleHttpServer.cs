using System;
using System.Text;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace MilaVia.Dialogs
{
    /// <summary>
    /// Summary description for SimpleHttpServer.
    /// </summary>
    public class MMSimpleHttpServer
    {
        //public properties
        public static bool ShouldStop = false;
        public static string ShouldStopFlag = "";

        //private variables
        private TcpClient tcpClient;
        private NetworkStream OutStream;
        private NetworkStream InStream;


        //public methods
        public static void  StartWebInterface()
        {
            // Blocks the calling thread until the listen loop ends.
            MMSimpleHttpServer srv = new MMSimpleHttpServer();
            srv.DoListen();
        }

        //private variables
        private System.Net.Sockets.TcpListener tl = new System.Net.Sockets.TcpListener(MMWebInterface.HttpPort);

        //public methods
        public MMSimpleHttpServer()
        {
        }
        void AddDebugInfoMessage(string msg)
        {
        }

        /// <summary>
        /// Serves one connection at a time: each request is read, parsed, answered and closed
        /// before the next one is accepted.
        /// </summary>
        public void DoListen()
        {
            // The port is MMWebInterface.HttpPort as it was when this instance was constructed.
            tl.Start();

            MMApplication.DoAddLogMessage("HttpInterface", "HTTP Server started, using port " + MMWebInterface.HttpPort.ToString(), MilaVia.Types.MMLogMessageType.Debug);

            tcpClient = new TcpClient();

            try
            {
                while (!ShouldStop)
                {
                    // Polling Pending instead of blocking in AcceptTcpClient lets a set ShouldStop
                    // be noticed within about one second, even when no client connects.
                    while (!tl.Pending())
                    {
                        Thread.Sleep(1000);
                        // Returning here still runs the finally block, so the listener is stopped
                        // either way.
                        if (ShouldStop) return;
                    }

                    // A failure while handling one request is logged, its connection is closed, and
                    // the loop goes on to the next client.
                    try
                    {
                        tcpClient = tl.AcceptTcpClient();
                        InStream = tcpClient.GetStream();

                        // The network stream for an inbound (i.e. server side)
                        // connection is duplex, so it is used for writing too.
                        OutStream = InStream;
                        if (InStream.CanRead && InStream.CanWrite)
                        {
                            AddDebugInfoMessage("Client connection found...");
                            string retData = ReadClientRequest();
                            // A request without any '/' makes ParseFileName throw, and the catch
                            // below logs it.
                            string fileName = ParseFileName(retData);
                            AddDebugInfoMessage("Parsing filedata going on..." + fileName);
                            // Form values reach SetWebPageData before GetRequestedPage runs, so a
                            // handler can build the page from the data just submitted.
                            ParseData(retData, fileName);
                            AddDebugInfoMessage("Preparing the Page began...");
                            if (fileName != null)
                            {
                                string myResponse = GetRequestedPage(fileName);
                                AddDebugInfoMessage("Post request processing done....");
                                SendToBrowser(myResponse);
                            }
                            else
                            {
                                string myResponse = "Data Submitted. Page Handler missing.";
                                AddDebugInfoMessage("Get request processing done....");
                                SendToBrowser(myResponse);
                                AddDebugInfoMessage("Sending page to the client browser...");

                                tcpClient.Close();
                                InStream.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        tcpClient.Close();
                        MMApplication.DoAddLogMessage("HttpInterface", ex.Message, MilaVia.Types.MMLogMessageType.Error);
                    }
                }
            }
            finally
            {

                tl.Stop();
                MMApplication.DoAddLogMessage("HttpInterface", "HTTP Server stoped", MilaVia.Types.MMLogMessageType.Debug);
            }
        }

        private string ReadClientRequest()
        {
            // A request that gives a Content-Length is read until its blank line and that many
            // body bytes have come, since the body may arrive in a later packet.
            Byte[] ba = new byte[tcpClient.ReceiveBufferSize];
            System.IO.MemoryStream received = new System.IO.MemoryStream();
            string retData;
            bool more;
            do
            {
                //Read Byte from the network stream
                int count = InStream.Read(ba, 0, tcpClient.ReceiveBufferSize);
                received.Write(ba, 0, count);
                //Decode the data sent from the client.
                retData = System.Text.Encoding.UTF8.GetString(received.ToArray());
                int headerEnd = retData.IndexOf("\r\n\r\n");
                Match length = Regex.Match(headerEnd < 0 ? retData : retData.Substring(0, headerEnd), "\r\nContent-Length:[ \t]*(\\d+)", RegexOptions.IgnoreCase);
                more = count > 0 && length.Success && (headerEnd < 0 ||
                    received.Length - System.Text.Encoding.UTF8.GetByteCount(retData.Substring(0, headerEnd + 4)) < long.Parse(length.Groups[1].Value));
            }
            while (more);
            return retData;
        }

        /// <summary>
        /// The content follows a status line and headers, and the connection is closed after the
        /// reply, so each request needs its own connection.
        /// </summary>
        private void SendToBrowser(String content)
        {
            //Convert the message string to a byte array.
            Byte[] ba = System.Text.Encoding.UTF8.GetBytes(content.ToCharArray());
            Byte[] header = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=UTF-8\r\nContent-Length: " +
                ba.Length + "\r\nConnection: close\r\n\r\n");
            OutStream.Write(header, 0, header.Length);
            //Write the byte array to the network stream
            OutStream.Write(ba, 0, ba.Length);
            //Close the client connection
            tcpClient.Close();
            OutStream.Close();
        }

        /// <summary>
        /// Parse the raw data sent by thr browsers and 
        /// extract the HTML page name and return it
        /// </summary>
        /// <param name="retData"></param>
        /// <returns>(file name)Page content to return</returns>
        /// 
        private string ParseFileName(string retData)
        {
            // Only the request line is looked at, so a '?' in a header does not count.
            retData = retData.Split("\r\n".ToCharArray(), 2)[0];
            if (retData.IndexOf('?') != -1)
            {
                // Takes the text between the first '/' and the next '?' or space: "GET
                // /index.html?a=1 HTTP/1.1" gives "index.html".
                string[] s1 = retData.Split("/".ToCharArray(), 2);
                string[] s2 = s1[1].Split("?".ToCharArray(), 2);
                return s2[0];
            }
            else
            {
                string[] s1 = retData.Split("/".ToCharArray(), 2);
                string[] s2 = s1[1].Split(" ".ToCharArray(), 2);
                return s2[0];
            }
        }

        /// <summary>
        ///Reserve the file name as it is
        /// </summary>
        /// <param name="pagename"></param>
        /// <returns>string</returns>
        /// 

        private string GetRequestedPage(string pagename)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta http-equiv=\"content-type\" content=\"text/html; charset=UTF-8\" />");
            // The page name comes from the client, so it is HTML-encoded before it goes into the
            // title.
            sb.AppendLine("<title>" + System.Net.WebUtility.HtmlEncode(pagename) + "</title>");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");
            if (MMWebInterface.GetRequestedWebPage != null)
            {
                // The handler appends its body markup into the same builder, between the body tags
                // written around it.
                MMWebInterface.GetRequestedWebPage(pagename, sb);
            }
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");

            return sb.ToString();
        }

        /// <summary>
        /// Parse the Http Get/Post data and pass the parameters on.
        /// </summary>
        /// <param name="retData"></param>
        private void ParseData(string retData, string fname)
        {
            MMWebInterface.HttpParameters parameters = new MMWebInterface.HttpParameters();
            // The method POST selects the body parser, and a '?' in the request line the query
            // parser; the headers are not looked at.
            string requestLine = retData.Split("\r\n".ToCharArray(), 2)[0];
            if (requestLine.StartsWith("POST"))
            {
                ParsePostData(retData, parameters);

            }
            else if (requestLine.IndexOf("?") != -1)
            {
                ParseGetData(retData, parameters);
            }
            else
            {
                // With neither a body nor a query string, SetWebPageData is not called at all.
                return;
            }

            if (MMWebInterface.SetWebPageData != null)
            {
                MMWebInterface.SetWebPageData(fname, parameters);
            }
        }

        private void ParsePostData(string retData, MMWebInterface.HttpParameters parameters)
        {
            string[] s1 = null;
            // The body is what follows the first empty line. A request without one throws here,
            // and the caller logs it.
            s1 = retData.Split(new string[] { "\r\n\r\n" }, 2, StringSplitOptions.None);
            retData = s1[1].Trim();
            s1 = null;
            // Pairs are split off one at a time from the left. A pair without '=' is skipped.
            while (retData.IndexOf("&") != -1)
            {
                s1 = retData.Split("&".ToCharArray(), 2);
                string[] s2 = s1[0].Split("=".ToCharArray(), 2);
                if (s2.Length > 1)
                    parameters.Add(s2[0], Html2String(s2[1]));
                retData = s1[1];
            }
            if (!String.IsNullOrEmpty(retData))
            {
                string[] s2 = retData.Split("=".ToCharArray(), 2);
                // A trailing piece without '=' is ignored and not added.
                if (s2.Length > 1)
                {
                    parameters.Add(s2[0], Html2String(s2[1]));
                }
            }
        }

        private void ParseGetData(string retData, MMWebInterface.HttpParameters parameters)
        {
            string[] s1 = null;

            // Example: "GET /p?a=1&b=x+y HTTP/1.1" leaves "a=1&b=x+y", which gives a = "1" and b =
            // "x y".
            s1 = retData.Split("?".ToCharArray(), 22);
            retData = s1[1].Trim();
            //To remove HTTP/1.1 from the last
            s1 = retData.Split(new string[] { "HTTP" }, 22, StringSplitOptions.None);
            retData = s1[0].Trim();

            s1 = null;
            while (retData.IndexOf("&") != -1)
            {
                s1 = retData.Split("&".ToCharArray(), 2);
                string[] s2 = s1[0].Split("=".ToCharArray(), 2);
                if (s2.Length > 1)
                    parameters.Add(s2[0], Html2String(s2[1]));
                retData = s1[1];
            }
            if (!String.IsNullOrEmpty(retData))
            {
                string[] s2 = retData.Split("=".ToCharArray(), 2);
                if (s2.Length > 1)
                {
                    parameters.Add(s2[0], Html2String(s2[1]));
                }
            }
        }

        ///<summary>
        ///decoding the string 
        ///</summary> 
        private string Html2String(string str)
        {
            // Starts as null, so an empty input returns null and not an empty string.
            string decodedText = null;
            str = str.Trim();
            int counter = 0;
            while (counter < str.Length)
            {
                // A '%' needs two characters after it to be decoded. Otherwise it is copied as it
                // is.
                if (str[counter] == '%' && str.Length > counter + 2)
                {
                    // A run of escaped bytes is decoded as UTF-8: %41 gives 'A' and %C3%A9 gives
                    // 'é'.
                    System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
                    while (str.Length > counter + 2 && str[counter] == '%')
                    {
                        string tempStr = System.Convert.ToString(str[counter + 1]) + System.Convert.ToString(str[counter + 2]);
                        // Non-hex digits make byte.Parse throw, which ends handling of the whole
                        // request.
                        bytes.Add(byte.Parse(tempStr, System.Globalization.NumberStyles.HexNumber));
                        counter += 3;
                    }
                    decodedText += System.Text.Encoding.UTF8.GetString(bytes.ToArray());
                }
                else if (str[counter] == '+')
                {
                    decodedText += " ";
                    counter += 1;
                }
                else
                {
                    // Decoding stops at the first carriage return and drops the rest.
                    if (str[counter] == '\r')
                        break;
                    decodedText = decodedText + str[counter];
                    counter += 1;
                }
            }
            return decodedText;
        }
    }

}
