/*
 * Sends an HTTP/1.1 GET over a plain TCP socket and blocks the caller until the reply body has
 * been gathered. GET builds the request bytes and starts ConnectAsync. connectCallback then runs
 * performSyncWork, which sends the request, receives into a MemoryStream, strips the header block
 * with processSearchHeaders and sets requestDone. The three ManualResetEvents turn each async step
 * into a wait; when a step completes synchronously, the code sets the event or calls the callback
 * itself. All request state lives in instance fields, so one request runs at a time; 301/302/303
 * replies are followed by recursive GET calls.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using System.Net;
using Android.Widget;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;


namespace Snippets
{
    class DorrarenTTPClient
    {
        /// <summary>
        /// Extra request headers, written after the Host line; one value per name, compared
        /// case-sensitively by the default comparer, so "User-agent" and "User-Agent" would be two
        /// entries.
        /// </summary>
        private Dictionary<string, string> headers = null;

        /// <summary>
        /// Set when a request ends, on success or any failure path; GET waits on it, and
        /// realGETAsync also locks on it.
        /// </summary>
        private ManualResetEvent requestDone = null;
        /// <summary>
        /// Reset before each send and waited on; set by sendCompletedCallback or directly when
        /// SendAsync finishes synchronously.
        /// </summary>
        private ManualResetEvent sendDone = null;
        /// <summary>
        /// Reset before each receive and waited on; receiveCompletedCallback sets it on both
        /// success and error.
        /// </summary>
        private ManualResetEvent recvDone = null;


        /// <summary>
        /// Built by GET and read later by performSyncWork on whichever thread completes the
        /// connect.
        /// </summary>
        private byte[] dataToSendToWebServer = null;


        public DorrarenTTPClient()
        {
            this.headers = new Dictionary<string, string>();
            // Asking the server to close lets a reply without Content-Length end: a receive that
            // adds no bytes breaks the loop in performSyncWork.
            this.addHeader("Connection", "Close");
            this.addHeader("User-agent", "Mozilla/5.0 (Windows NT 6.2; WOW64; rv:24.0) Gecko/20100101 Firefox/24.0");

            this.requestDone = new ManualResetEvent(false);
            this.sendDone = new ManualResetEvent(false);
            this.recvDone = new ManualResetEvent(false);

        }



        public void addHeader(string header, string value)
        {
            // Removing before adding replaces the value, so a second call with the same name
            // overrides the first.
            string oldValue;
            //check if we already have the key
            if (this.headers.TryGetValue(header, out oldValue))
            {
                this.headers.Remove(header);
                this.headers.Add(header, value);
                return;
            }
            //if we're here, the key doesn't exist
            this.headers.Add(header, value);
        }
        /// <summary>
        /// Goes through addHeader, so a key already present gets the new value; a null dictionary
        /// throws.
        /// </summary>
        public void addHeaders(Dictionary<string, string> headerDict)
        {
            foreach (string key in headerDict.Keys)
            {
                this.addHeader(key, headerDict[key]);
            }
        }

        /// <summary>
        /// Set only when the receive loop finishes normally; it stays null after any error, which
        /// GET reads as failure.
        /// </summary>
        byte[] receivedData = null;
        /// <summary>
        /// Header block up to, not including, the blank line; GET scans it for redirects.
        /// </summary>
        private string receivedHeaders = null;

        /// <summary>
        /// Raised by receiveCompletedCallback on a socket error and cleared by GET before each
        /// request, so an old failure cannot end a new loop.
        /// </summary>
        private bool errorReceiving = false;

        /// <summary>
        /// Taken from GET's callbackFunc; every error path calls it with null data and the
        /// exception.
        /// </summary>
        private Action<byte[], Exception> asyncCallback = null;

        /// <summary>
        /// The whole send and receive runs here on the thread that completes the connect; the catch
        /// sets requestDone so GET's wait is released even if the work throws.
        /// </summary>
        private void connectCallback(object sender, SocketAsyncEventArgs args)
        {
            try
            {
                Socket socket = (Socket)args.UserToken;

                performSyncWork(socket);
            }
            catch (Exception ex)
            {
                this.requestDone.Set();
                if (this.asyncCallback != null)
                {
                    this.asyncCallback(null, ex);
                }
            }
        }

        /// <summary>
        /// Decodes the whole buffer as UTF-8 and looks for the blank line; until it appears, all
        /// outputs stay false/-1/null and ms is untouched, so the next call retries with more data.
        /// Once found, ms is replaced by a stream holding only the bytes after the separator: with
        /// 200 bytes and the separator at 150, bytes 154 to 199 (46 bytes) are kept.
        /// </summary>
        private void processSearchHeaders(ref MemoryStream ms, out bool headersRemoved, out int contentLength, out string replyHeaders)
        {
            headersRemoved = false;
            contentLength = -1;
            replyHeaders = null;

            byte[] bb = ms.ToArray();
            if (bb == null)
            {
                return;
            }

            // first, look for headers
            string s = System.Text.Encoding.UTF8.GetString(bb, 0, bb.Length);
            if (s == null)
            {
                return;
            }

            int headerEnd = s.IndexOf("\r\n\r\n");
            if (headerEnd == -1) return;


            // we have the headers.  Extract the content length
            string hds = s.Substring(0, headerEnd);
            replyHeaders = hds;

            // The match ignores case; the text after the colon up to the next carriage return,
            // e.g. " 1234", goes to cpp.atoi.
            int scl = hds.IndexOf("Content-Length:", StringComparison.OrdinalIgnoreCase);
            if (scl != -1)
            {
                // this is a crude way of doing this, but do it anyway
                string str = hds.Substring(scl + "Content-Length:".Length);
                int lineEnd = str.IndexOf('\r');
                if (lineEnd != -1)
                {
                    str = str.Substring(0, lineEnd);
                }

                contentLength = cpp.atoi(str);
            }

            // Because ms is passed by ref, the caller keeps writing into this body-only stream and
            // compares its length with contentLength.
            ms = new MemoryStream();
            // write back the excess to the memory stream
            ms.Write(bb, headerEnd + 4, bb.Length - headerEnd - 4);

            headersRemoved = true;
        }

        /// <summary>
        /// Only releases the wait in performSyncWork; the number of bytes sent and the socket error
        /// are not checked here.
        /// </summary>
        private void sendCompletedCallback(object sender, SocketAsyncEventArgs args)
        {
            this.sendDone.Set();
        }

        /// <summary>
        /// Appends the received bytes to the MemoryStream carried in UserToken, then releases the
        /// wait. On a failed receive it sets errorReceiving and reports through asyncCallback
        /// before setting recvDone, so performSyncWork sees the flag when WaitOne returns. A
        /// zero-byte receive appends nothing, which the loop takes as the end of the reply.
        /// </summary>
        private void receiveCompletedCallback(object sender, SocketAsyncEventArgs args)
        {
            try
            {
                if (args.SocketError != SocketError.Success)
                {
                    //there was some error, inform and quit out.
                    throw new System.Exception("Reception error ");
                }

                MemoryStream ms = args.UserToken as MemoryStream;

                //write the data into the expandable container
                ms.Write(args.Buffer, 0, args.BytesTransferred);

                this.recvDone.Set();

            }
            catch (Exception ex)
            {
                this.errorReceiving = true;
                if (this.asyncCallback != null)
                {
                    this.asyncCallback(null, ex);
                }
                this.recvDone.Set();
            }
        }


        private void performSyncWork(System.Net.Sockets.Socket socket)
        {
            bool headersRemoved = false;
            int contentLength = 0;
            string replyHeaders = null;


            // One 16 KB buffer serves every receive; each chunk is copied into ms before the next
            // receive starts.
            byte[] data = new byte[16384];

            try
            {

                //we can send out our data since we have one.

                SocketAsyncEventArgs sendArgs = new SocketAsyncEventArgs();
                sendArgs.SetBuffer(this.dataToSendToWebServer, 0, this.dataToSendToWebServer.Length);
                sendArgs.Completed += this.sendCompletedCallback;
                this.sendDone.Reset();

                // SendAsync returns false when it finished synchronously, and Completed is then
                // not raised, so the event is set here to avoid waiting forever.
                if (!socket.SendAsync(sendArgs)) this.sendDone.Set();
                this.sendDone.WaitOne();

                //we have sent, now receive!

                MemoryStream ms = new MemoryStream();


                // Loops while the headers are not yet found, no length was given (-1), or the body
                // is short. For example, with Content-Length 5000 and a first chunk carrying the
                // headers plus 3000 body bytes, it loops again; once ms reaches 5000 bytes or
                // more, it stops.
                do
                {
                    SocketAsyncEventArgs recvArgs = new SocketAsyncEventArgs();
                    recvArgs.SetBuffer(data, 0, data.Length);
                    recvArgs.Completed += this.receiveCompletedCallback;
                    //we can put in any object we want in the user token
                    //we'll use this to identify which object we are reading to
                    recvArgs.UserToken = ms;

                    // Taken before each receive, so an unchanged length after the wait means the
                    // peer sent nothing more.
                    long oldLength = ms.Length;

                    this.recvDone.Reset();
                    // Calling the callback directly mirrors the send case, since Completed is not
                    // raised for a synchronous receive.
                    if (!socket.ReceiveAsync(recvArgs)) this.receiveCompletedCallback(socket, recvArgs);
                    this.recvDone.WaitOne();

                    //event was set, check to see if we should continue
                    if (ms.Length == oldLength && !this.errorReceiving)
                    {
                        //nothing was added to the stream?! break out!
                        break;
                    }

                    if (this.errorReceiving)
                    {
                        //if we had errors receiving, break
                        socket.Close();
                        // Returns without setting receivedData, so GET returns null.
                        this.requestDone.Set();
                        return;
                    }

                    //remove the headers if we haven't done so yet
                    if (!headersRemoved)
                    {
                        // this is going to remove the headers for us
                        this.processSearchHeaders(ref ms, out headersRemoved, out contentLength, out replyHeaders);

                    }
                    //if we have removed the header AND seen enough content (or, with no length given, the end), break out of this loop!
                }
                while (!headersRemoved || contentLength == -1 || ms.Length < contentLength);


                //hand over our captured data

                this.receivedData = ms.ToArray();
                // If the peer closed before the blank line arrived, ms still holds the raw bytes
                // including headers and replyHeaders is null, so no redirect is followed.
                this.receivedHeaders = replyHeaders;


                socket.Close();

                this.requestDone.Set();

            }
            catch (Exception ex)
            {
                // Any exception in send or receive closes the socket, reports it and releases GET;
                // receivedData stays null.
                socket.Close();
                if (this.asyncCallback != null)
                {
                    this.asyncCallback(null, ex);
                }
                this.requestDone.Set();
            }
        }

        private byte[] buildRequestString(string url)
        {
            Uri uriSource = new Uri(url);

            string hostName = uriSource.Host;

            string pathAndQuery = uriSource.PathAndQuery;


            //build up the HTTP request
            string httpGetRequest = "";
            httpGetRequest += string.Format("GET {0} HTTP/1.1\r\n", pathAndQuery);
            httpGetRequest += "Host: " + hostName + "\r\n";

            //custom headers next
            foreach (KeyValuePair<string, string> entry in this.headers)
            {
                //this could be optimized with a StringBuilder
                httpGetRequest += string.Format("{0}: {1}\r\n", entry.Key, entry.Value);
            }
            httpGetRequest += "\r\n";

            return Encoding.UTF8.GetBytes(httpGetRequest);
        }



        private string checkHeaderRedirection(string headers)
        {
            if (string.IsNullOrEmpty(headers)) return null;


            int firstCharRet = headers.IndexOf('\r');
            if (firstCharRet == -1) return null;

            if (headers.IndexOf("HTTP/1.1 301", 0, firstCharRet) != -1 ||
                headers.IndexOf("HTTP/1.1 302", 0, firstCharRet) != -1 ||
                headers.IndexOf("HTTP/1.1 303", 0, firstCharRet) != -1)
            {
                int idx1 = headers.IndexOf("Location: ");
                if (idx1 == -1) return null;

                int idx2 = headers.IndexOf('\r', idx1);
                if (idx2 == -1) return null;

                return headers.Substring(idx1 + "Location: ".Length, idx2 - (idx1 + "Location: ".Length));
            }
            return null;

        }

        /// <summary>
        /// retrieves the GET request and returns the bytes requested
        /// </summary>
        /// <param name="url">the URL to request</param>
        /// <param name="callbackFunc">the callback function for when the transaction is complete</param>
        /// <returns></returns>
        public byte[] GET(string url, Action<byte[], Exception> callbackFunc = null, int redirectCount = 0)
        {

            // Blocks the calling thread on requestDone until the connect, send and receive chain
            // ends, then follows redirects; it returns the body or null.
            try
            {

                //let's build up a uri from our string
                Uri uriSource = new Uri(url);

                string hostName = uriSource.Host;
                // Uri supplies the scheme's default port when none is given, e.g. 80 for http; the
                // bytes go over the socket as they are.
                int port = uriSource.Port;

                //the lambda can be null, but if it exists, it'll get called when our request is done.
                this.asyncCallback = callbackFunc;

                //build up the HTTP request
                this.dataToSendToWebServer = this.buildRequestString(url);


                //then let's build up our end point.
                DnsEndPoint hostEntry = new DnsEndPoint(hostName, port);

                //let's make our socket
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                //null the data out
                this.receivedData = null;
                this.errorReceiving = false;

                //then connect
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                args.RemoteEndPoint = hostEntry;
                // The socket rides in UserToken so connectCallback can retrieve it.
                args.UserToken = s;

                args.Completed += this.connectCallback;

                // Reset before connecting, so the WaitOne below returns only for this request.
                this.requestDone.Reset();

                if (!s.ConnectAsync(args)) this.connectCallback(s, args);

                //returns true if the connection is pending, false if it completed at once
                //if so, the callback is never called, so it is called here (as for send and receive)

                // enter the Async callback chain!

                //wait until the event is set!
                this.requestDone.WaitOne();


                // Null means one of the error paths ran, and that path already reported through
                // the callback.
                if (this.receivedData == null)
                {
                    //we didn't receive anything, return out!
                    return null;
                }

                // we received data!
                // look for redirection
                string hRedirect = checkHeaderRedirection(this.receivedHeaders);
                if (hRedirect != null)
                {
                    // Starting from 0, calls at counts 0, 1 and 2 follow a redirect; at count 3 a
                    // further 3xx returns that reply's body, so at most three redirects are
                    // followed.
                    if (redirectCount > 2)
                    {
                        // just return what we have
                        return this.receivedData;
                    }
                    return GET(hRedirect, callbackFunc, redirectCount + 1);
                }

                return this.receivedData;
            }
            catch (Exception ex)
            {
                // Exceptions such as an unparsable URL or redirect target end up here.
                if (this.asyncCallback != null)
                {
                    this.asyncCallback(null, ex);
                }

                return null;

            }
        }

        /// <summary>
        /// Returns at once and runs GET on a pool thread; callbackFunc receives the bytes on
        /// success.
        /// </summary>
        public void GETAsync(string url, Action<byte[], Exception> callbackFunc)
        {
            GetAsyncObject getObj = new GetAsyncObject() { url = url, callbackFunc = callbackFunc };
            ThreadPool.QueueUserWorkItem(realGETAsync, getObj);
        }

        private void realGETAsync(object obj)
        {
            GetAsyncObject temp = (GetAsyncObject)obj;
            if (temp == null) return;
            try
            {


                byte[] ba;
                // Locking on requestDone serialises GETAsync requests on this instance, since they
                // all share its fields.
                lock (this.requestDone)
                {
                    ba = GET(temp.url, temp.callbackFunc);
                }
                // A null result gets no second call here, because GET's error paths already called
                // callbackFunc with the exception.
                if (ba != null && temp.callbackFunc != null)
                {
                    temp.callbackFunc(ba, null);
                }

            }
            catch (Exception ex)
            {
                temp.callbackFunc(null, ex);

            }

        }

        /// <summary>
        /// Carries the URL and callback through QueueUserWorkItem's single object argument.
        /// </summary>
        private class GetAsyncObject
        {
            public string url;
            public Action<byte[], Exception> callbackFunc;
        }




    }
}
