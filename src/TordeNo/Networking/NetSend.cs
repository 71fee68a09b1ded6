/*
 * Builds the outgoing request payloads as KML key and value streams and queues them on the network
 * thread for its worker to send. Messages flagged important are the ones the network thread can
 * save and reload across sessions.
 */
using Snippets;
using System;

namespace TordeNo.Networking
{
    class NetSend
    {
        /// <summary>
        /// Only "SET_RECORD" counts as an in-game message.
        /// </summary>
        public static bool isIngameMessage(string msg)
        {
            if (msg == "SET_RECORD") return true;
            return false;
        }


        public static void setOnlineName(string newName)
        {
            KMLWriter kml = new KMLWriter(new System.IO.MemoryStream());
            kml.writeProperty("newName", newName);
            NetThread.addMessageToRequestQueue("game.php", "SET_NAME", kml, NetFlags.IsImportant);
        }

        public static void setOnlineFlag(string country)
        {
            KMLWriter kml = new KMLWriter(new System.IO.MemoryStream());
            kml.writeProperty("newCountry", country);
            // The chosen country is stored locally right away, before the server request is sent.
            g.cfg.selectedCountry = country;
            NetThread.addMessageToRequestQueue("game.php", "SET_COUNTRY", kml, NetFlags.IsImportant);
        }

        /// <summary>
        /// Adds the same usage counters to a payload; the writer is passed by reference but never
        /// replaced.
        /// </summary>
        private static void writeStats(ref KMLWriter kml)
        {
            kml.writeProperty("minPl", g.stats.minutesPlayed);
            kml.writeProperty("ses", g.cfg.sessions);
            kml.writeProperty("offgames", g.stats.offlineGamesPlayed);
        }

        /// <summary>
        /// Queues a request for 20 leaderboard rows starting at `initialPos`, with the weekly flag
        /// sent as 1 or 0. Always returns true, as sending happens later on the network thread.
        /// </summary>
        public static bool askLeaderboardRecords(int initialPos, bool isWeekly, int gameType, int []friendIDs)
        {
            KMLWriter kml = new KMLWriter(new System.IO.MemoryStream());
            kml.writeProperty("iniPos", initialPos);
            kml.writeProperty("isWeekly", (isWeekly) ? 1 : 0);
            kml.writeProperty("gameType", gameType);
            kml.writeProperty("nRecords", 20);
            if (friendIDs != null && friendIDs.Length > 0)
            {
                // Each int friend ID becomes 4 raw bytes in the machine's byte order. Example: 3
                // IDs give a 12-byte property; a null or empty array leaves the property out.
                byte[] friendIDBytes = new byte[friendIDs.Length * 4];
                System.Buffer.BlockCopy(friendIDs, 0, friendIDBytes, 0, friendIDBytes.Length);
                kml.writeBinaryProperty("friends", friendIDBytes);
            }
            
            NetThread.addMessageToRequestQueue("askRecords.php", "TABLE", kml);
            return true;
        }

        public static void hello()
        {
            KMLWriter kml = new KMLWriter(new System.IO.MemoryStream());
            kml.writeProperty("gameID", g.gameID);
            // Protocol version 3, the same version the network thread puts in the service path.
            kml.writeProperty("version", 3);
            kml.writeProperty("device", string.Format("{0} {1}", PlatformInfo.getPhoneManufacturer(), PlatformInfo.getPhoneModel()));
            kml.writeProperty("osVer", PlatformInfo.getOSVersion());
            kml.writeProperty("sto", PlatformInfo.getStoreSmallName());
            kml.writeProperty("oac", g.ownAds.getCurrentStringChecksum());
            writeStats(ref kml);
            NetThread.addMessageToRequestQueue("hello.php", "HELLO", kml);

        }


		public static void setFacebook(string facebookID)
		{
			KMLWriter kml = new KMLWriter(new System.IO.MemoryStream());
			kml.writeProperty("fcbk", facebookID);
			NetThread.addMessageToRequestQueue("fcbk.php", "SET_FCBK", kml);
		}



        public static void downloadFile(string url)
        {
            NetThread.addMessageToRequestQueue(url, "DOWNLOAD_FILE", null, NetFlags.DownloadFile);
        }

        public static void logCrash(string message)
        {
            // A level of -1 passes the level check whenever the configured level is -1 or higher.
            debugLog(-1, message, "CRASH_LOG");
        }

        /// <summary>
        /// Sends the message only when `logLevel` is no higher than the configured level, split
        /// into parts of at most 1500 characters. Each part carries its index, and only the last is
        /// marked with "isLastPart". Example: 3200 characters give parts 0 and 1 of 1500 and a last
        /// part 2 of 200; exactly 1500 characters give one part 0 marked last.
        /// </summary>
        public static void debugLog(int logLevel, string message, string messageType = "DEBUG_LOG")
        {
            if (logLevel <= g.cfg.logLevel)
            {
                const int MAXLEN = 1500;
                int i = 0;


                while (message.Length > MAXLEN)
                {
                    string nextPart = message.Substring(MAXLEN);
                    message = message.Substring(0, MAXLEN);

                    KMLWriter kml = new KMLWriter(new System.IO.MemoryStream());
                    kml.writeProperty("part", i);
                    kml.writeBinaryProperty("msg", message);
                    NetThread.addMessageToRequestQueue("debugLog.php", messageType, kml, NetFlags.IsImportant);
                    
                    message = nextPart;
                    i++;
                }

                {
                    KMLWriter kml = new KMLWriter(new System.IO.MemoryStream());
                    kml.writeProperty("part", i);
                    kml.writeProperty("isLastPart", 1);
                    kml.writeBinaryProperty("msg", message);
                    NetThread.addMessageToRequestQueue("debugLog.php", messageType, kml, NetFlags.IsImportant);
                }
            }
        }
    }
}
