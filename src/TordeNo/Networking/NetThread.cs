/*
 * Runs one background worker that sends queued requests to the web service and collects their
 * responses for the game thread. Callers append to a locked static request list; the worker takes
 * the head, either downloads a file to roaming storage or sends an encrypted GET request, and on
 * success puts the message with its bytes in the locked response list for
 * `getMessageFromResponseQueue`. A message leaves the request list only after it is handled, and
 * failed requests move to the tail so others are tried first. The worker ends when the game exits
 * or is deactivated, and `restartIfNotRunning` starts it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using Snippets;

namespace TordeNo.Networking
{
    class NetMessage
    {
        /// <summary>
        /// The action name, which is sent as "action" and used to match the response.
        /// </summary>
        public string dataType;
        public KMLWriter kmlData;
        /// <summary>
        /// Filled with the raw server reply when the message moves to the response list.
        /// </summary>
        public byte[] response;
        /// <summary>
        /// Path relative to the service address, or a file URL for downloads.
        /// </summary>
        public string phpFile;
        public NetFlags flags;
    }


    class NetThread
    {
        /// <summary>
        /// Both lists are shared by the game thread and the worker, so every change takes a lock on
        /// the list.
        /// </summary>
        private static List<NetMessage> requestList = new List<NetMessage>();
        private static List<NetMessage> responseList = new List<NetMessage>();

        /// <summary>
        /// Null whenever no worker is running; the worker clears it when it exits, so a restart can
        /// create a new one.
        /// </summary>
        private static KThread thread = null;
        private static string webServiceAddress;

        public static void start()
        {
            webServiceAddress = GoogleTracker.serverAddress(string.Format("http://online.gameservice.example/pacman/{0}/v{1}/", PlatformInfo.getStoreSmallName(), 3));
            thread = null;
            restartIfNotRunning();
        }

        public static void restartIfNotRunning()
        {
            // Starts a worker only when none is recorded, so repeated calls never run two workers.
            if (thread == null)
            {
                thread = new KThread(runThread);
                thread.setName("NetThread");
                thread.Start();
            }
        }

        /// <summary>
        /// True while the worker is handling a message, so `isIdle` counts the message in flight.
        /// </summary>
        private static bool activelyRetrievingData = false;
        
        private static void runThread()
        {
            int nRetries = 0;
            while (true)
            {
                activelyRetrievingData = false;
                
                // Leaving at deactivation keeps the queue intact; the unsent messages are sent
                // once the thread restarts.
                if (g.exitMode || g.gameIsDeactivated)
                {
                    thread = null;
                    return;
                }
                
                if(!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    Snippets.cpp.sleep(100); 
                    continue;
                }

                // The head is only read here, not removed, so it stays queued and visible to the
                // save routine while it is being sent.
                NetMessage nm = peekMessageFromRequestQueue();
                
                if (nm == null)
                {
                    Snippets.cpp.sleep(100);
                    // When idle, the worker polls every 100 ms and sends a keep-alive when the
                    // tracker asks for one.
                    if (g.googleTracker.requiresKeepAlive())
                        googleNotify();
                    continue;
                }
                
                activelyRetrievingData = true;
                
                if ((nm.flags & NetFlags.DownloadFile) == NetFlags.DownloadFile)
                {
                    byte[] file = fileDownload(nm);
                    if (file != null)
                    {
                        string sFile = Encoding.UTF8.GetString(file, 0, file.Length);
                    }
                    
                    if (file != null)
                    {
                        // The local file name is the text after the last slash, without any query.
                        // Example: "maps/level3.kml?v=2" is saved as "level3.kml".
                        int barraPos = nm.phpFile.LastIndexOf('/');
                        if (barraPos != -1)
                        {
                            string t = nm.phpFile.Substring(barraPos + 1);
                            int pos = t.IndexOf('?');
                            if (pos != -1) t = t.Substring(0, pos);
                            FileIO.writeRoamingFile(t, new MemoryStream(file));
                        }
                        else
                        {
                            TordeNo.Networking.NetSend.debugLog(-1, string.Format("Error 1 downloading file {0}", nm.phpFile), "DEBUG_LOG");
                        }
                    }
                }
                else
                {
                    // `sendMessage` returns a string for a missing login or an exception, and the
                    // cast turns that into null, so those cases are retried like any failed
                    // request.
                    byte[] res = sendMessage(nm) as byte[];

                    if (res == null && g.exitMode) return;

                    if (res == null)
                    {
                        // move this to the end of the request queue, so that results from waiting messages get first
                        // out.
                        removeMessageFromRequestQueue(nm);
                        addMessageToRequestQueue(nm);

                        nRetries++;

                        // After more than 10 failures, each retry waits 40 x 250 ms = 10 s, ending
                        // the wait early on exit.
                        if (nRetries > 10)
                        {
                            int nSleep = 0;

                            while (nSleep < 40)
                            {
                                Snippets.cpp.sleep(250);
                                nSleep++;
                                if (g.exitMode) break;
                            }
                        }

                        continue;
                    }

                    addMessageToResponseQueue(nm, res);

                }

                // Reached for sent requests and for every download, so a download is never
                // retried, even when it returned null.
                removeMessageFromRequestQueue(nm);
            }
        }

        private static void dummyResponse(IAsyncResult cSharpSucks)
        {
        }

        private static Encryption encrypt = new Encryption();
        private static string password = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Copies the message payload, adds the action, a random value, the anonymous ID unless
        /// `MinimizeDataSent` is set, and the online ID for all but "HELLO", then encrypts it all
        /// into the query string. Returns the reply bytes, null on timeout or exit, or a string on
        /// failure.
        /// </summary>
        private static object sendMessage(NetMessage nm)
        {
            string command;
            IAsyncResult result = null;

            if (nm.kmlData == null)
            {
                // Every sent message needs a KML payload; downloads have none but never reach
                // here.
                throw new Exception("Atencio: s'esta intentant enviar alguna cosa que no esta en el nou format KML");
            }

            if (g.anonymousUserId == null)
            {
                // Without an anonymous user ID nothing is sent, and the message keeps being
                // retried until one exists.
                return "LIVE login needed";
            }

            MemoryStream ms = new MemoryStream();
            byte[] data = (nm.kmlData.getStream() as MemoryStream).ToArray();
            ms.Write(data, 0, data.Length);

            KMLWriter kml = new KMLWriter();
            kml.setOutputStream(ms);
            kml.writeProperty("action", nm.dataType);
            kml.writeProperty("rand", cpp.randBetween(0, 999999));

            if ((nm.flags & NetFlags.MinimizeDataSent) == 0)
                kml.writeProperty("ANID", g.anonymousUserId);

            if (nm.dataType != "HELLO")
            {
                if (g.cfg.onlineID != -1)
                    kml.writeProperty("id", g.cfg.onlineID);
            }

            

            command = encrypt.encryptToBase64(ms.ToArray(), password);
            // Base64 '+', '=' and '/' are escaped so they survive in the query. Example: "ab+c="
            // becomes "ab%2bc%3d".
            command = command.Replace("+", "%2b").Replace("=", "%3d").Replace("/", "%2f");
            string url = webServiceAddress + nm.phpFile + string.Format("?data={0}", command);

            HttpWebRequest httpRequest = (HttpWebRequest) WebRequest.Create(url);
            httpRequest.Method = "GET";

			try
			{
	            result = httpRequest.BeginGetResponse(dummyResponse, null);
				
				// The 30-second timeout uses the game clock, which only advances when Draw runs on
				// the main thread.
				int tIni = g.tordeNoTime.totalMilis;
				
	            while (!result.IsCompleted)
	            {
					if (g.exitMode) return null;
	                cpp.sleep(50);
					
					int tFinal = g.tordeNoTime.totalMilis;
					int dif = tFinal-tIni;
					if (dif > 30000)
					{
						httpRequest.Abort();
						WebResponse abort = httpRequest.EndGetResponse(result);
						try
						{
							return null;
						}
						finally
						{
							if (abort != null)
							{
								abort.Dispose();
							}
						}
					}
	            }
				
				WebResponse wr = httpRequest.EndGetResponse(result);

	            try
	            {
	                Stream receiveStream = wr.GetResponseStream();
	                try
	                {
	                    const int MAX_SIZE = 65536;
	                    byte[] buff = new byte[MAX_SIZE];
	                    int nBytes = 0, nRead;
	                    // Reads gather until the stream ends or the 65536-byte buffer is full,
	                    // whichever comes first.
	                    while ((nRead = receiveStream.Read(buff, nBytes, MAX_SIZE - nBytes)) > 0)
	                        nBytes += nRead;

	                    data = new byte[nBytes];
	                    Array.Copy(buff, 0, data, 0, nBytes);
				
						
		                return data;	
	                }
	                finally
	                {
						if (receiveStream != null)
						{
							receiveStream.Dispose();
						}
	                }
	            }
	            finally
	            {
	                if (wr != null)
	                {
	                    wr.Dispose();
	                }
	            }

			}
			catch(Exception e)
			{
				// The error text is returned instead of bytes, so the caller sees it as a failure.
				return e.ToString();
			}
		}

	    private static byte[] fileDownload(NetMessage nm)
        {
            IAsyncResult result = null;
            string url;

            const int MAX_SIZE = 4096;
            int actualSize;

            if (nm.phpFile.StartsWith("http://"))
            {
                url = nm.phpFile;
            }
            else
            {
                url = GoogleTracker.serverAddress("http://online.gameservice.example/" + nm.phpFile);
            }


            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);

            httpRequest.Method = "GET";
            result = httpRequest.BeginGetResponse(dummyResponse, null);

            // Waits without a timeout, checking every millisecond, until the reply arrives or the
            // game exits.
            while (!result.IsCompleted)
            {
                if (g.exitMode) return null;
                cpp.sleep(1);
            }

            try
            {
                using WebResponse wr = httpRequest.EndGetResponse(result);

                using Stream receiveStream = wr.GetResponseStream();
                MemoryStream ms = new MemoryStream();
                byte[] buff = new byte[MAX_SIZE];

                // Copies 4096-byte chunks until a read returns 0; that last write adds nothing.
                do
                {
                    actualSize = receiveStream.Read(buff, 0, buff.Length);
                    ms.Write(buff, 0, actualSize);
                } while (actualSize > 0);


                return ms.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static NetMessage peekMessageFromRequestQueue()
        {
            NetMessage nm = null;

			lock(requestList)
			{
	            if (requestList.Count() > 0)
	            {
	                nm = requestList[0];
	            }
			}

            return nm;
        }

        private static void removeMessageFromRequestQueue(NetMessage nm)
        {
			lock(requestList)
			{
				requestList.Remove(nm);
			}
        }

        internal static void addMessageToRequestQueue(string phpFile, string actionType, KMLWriter kml)
        {
            addMessageToRequestQueue(phpFile, actionType, kml, NetFlags.Default);
        }

        internal static void addMessageToRequestQueue(string phpFile, string actionType, KMLWriter kml, NetFlags flags)
        {
            NetMessage nm = new NetMessage();
            nm.dataType = actionType;
            nm.kmlData = kml;
            nm.phpFile = phpFile;
            nm.flags = flags;

			lock(requestList)
			{	
	            // `FirstInLine` puts the message at the head so it goes out next; all others join
	            // the tail.
	            if ((flags & NetFlags.FirstInLine) != 0)
	                requestList.Insert(0, nm);
	            else
	                requestList.Add(nm);
			}
        }

        /// <summary>
        /// Requeues an existing message at the tail with its flags unchanged, which the retry path
        /// relies on.
        /// </summary>
        internal static void addMessageToRequestQueue(NetMessage nm)
        {
			lock(requestList)
			{
				requestList.Add(nm);
			}
        }

        /// <summary>
        /// Scans from newest to oldest and removes and returns the most recent response whose
        /// action is in `dataType`, or null. Example: with { "HELLO", "TABLE" } and two "TABLE"
        /// replies queued, the later one is returned first.
        /// </summary>
        static internal NetMessage getMessageFromResponseQueue(string[] dataType)
        {

            if (responseList.Count() == 0) return null;

            NetMessage nm = null;
            
			lock(responseList)
			{
				for (int i = responseList.Count() - 1; i >= 0; i--)
				{
					if (dataType.Contains(responseList[i].dataType))
					{
						nm = responseList[i];
						responseList.RemoveAt(i);
			
						return nm;
					}
				}
			}
            
            return nm;
        }


        static private void addMessageToResponseQueue(NetMessage nm, byte[] result)
        {
            nm.response = result;
            
			lock(responseList)
			{
				responseList.Add(nm);
			}
        }

        public static bool isIdle()
        {
            // Idle means the worker is not handling a message and nothing is queued.
            if (activelyRetrievingData) return false;
            bool ret;

			lock(requestList)
			{
				 ret = requestList.Count() == 0;
			}

            return ret;
        }

        /// <summary>
        /// Puts a taken response back so that another consumer can pick it up later.
        /// </summary>
        public static void pushBackResponse(NetMessage nm)
        {
			lock(responseList)
			{
				responseList.Add(nm);
			}
        }

        /// <summary>
        /// Writes each important queued request as a "message" block holding its action, its
        /// encrypted original payload (without the fields added at send time) and its path.
        /// Scanning stops at the first null entry.
        /// </summary>
        public static void saveImportantMessages(KMLWriter kml)
        {
			lock(requestList)
			{
				foreach (NetMessage w in requestList)
				{
					if (w == null) break;
	
					if ((w.flags & NetFlags.IsImportant) == NetFlags.IsImportant)
					{
						kml.writeProperty("message");
						kml.incTabLevel();
	
						byte[] messageData = (w.kmlData.getStream() as MemoryStream).ToArray();
						string encryptedData = encrypt.encryptToBase64(messageData, password);
	
						kml.writeProperty("dataType", w.dataType);
						kml.writeProperty("sentData", encryptedData);
						kml.writeProperty("phpFile", w.phpFile);
						kml.decTabLevel();
						kml.writeProperty("/message");
					}
				}
			}
        }

        /// <summary>
        /// Reads the blocks written by `saveImportantMessages` until the header read fails, and
        /// requeues each one that decrypts as important, so it is saved again if still unsent. The
        /// path defaults to "game.php" at each block start, while the action and data keep their
        /// previous values if a block lacks them.
        /// </summary>
        public static void loadImportantMessages(KMLReader kml)
        {
            string command = "";
            string destination = "";
            string sendData = "";

            string url = "";

            KMLReaderStatus state;

            int size;

            url = "";
            do
            {
                state = kml.readHeader(out command, out size);

                if (state != KMLReaderStatus.Ok) return;     // Wrong things

                switch (command)
                {
                    case "message":
                        kml.skip();
                        url = "game.php";
                        break;
                    case "dataType":
                        destination = kml.readString();
                        break;
                    case "sentData":
                        sendData = kml.readString();
                        break;
                    case "phpFile":
                        url = kml.readString();
                        break;
                    case "/message":
                        kml.skip();

                        bool success;
                        byte[] resultData = encrypt.decryptToArray(sendData, password, out success);
                        string s = Encoding.UTF8.GetString(resultData, 0, resultData.Count());

                        if (success)
                        {
                            MemoryStream ms = new MemoryStream();
                            ms.Write(resultData, 0, resultData.Count());
                            KMLWriter mkml = new KMLWriter(ms);

                            addMessageToRequestQueue(url, destination, mkml, NetFlags.IsImportant);
                        }
                        break;
                    default:
                        kml.skip();
                        break;
                }
            } while (true);
        }

        private static void googleNotify()
        {
            // The keep-alive label names the current state. Example: play in world 2, level 5
            // sends "playing 2-5", and all loading states send "init".
            switch (g.status)
            {
                case FSMStatus.FSM_PLAYING:
                    {
                        g.googleTracker.keepAlive(string.Format("playing {0}-{1}", g.currentWorld, g.currentLevel));
						break;
                    }
                case FSMStatus.FSM_MENU:
                    {
                        g.googleTracker.keepAlive(string.Format("menu"));
                        break;
                    }
                case FSMStatus.FSM_INITIALIZE:
                case FSMStatus.FSM_LOAD_P1:
                case FSMStatus.FSM_LOAD_P2:
                case FSMStatus.FSM_LOAD_END:
                    {
                        g.googleTracker.keepAlive(string.Format("init"));
                        break;
                    }
                default:
                    {
                        g.googleTracker.keepAlive(string.Format("??"));
                        break;
                    }
            }

        }

    }
}
