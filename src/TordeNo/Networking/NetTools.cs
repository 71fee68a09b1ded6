/*
 * Handles server replies for the in-menu screens: processInmenuMessages takes one queued response
 * whose type is SET_NAME or HELLO and dispatches it. A SET_NAME reply is decoded as UTF-8 text and
 * turned into a message box. A HELLO reply is a KML tag stream whose values processHello copies
 * into g.cfg and into the ad, own-ad and server-time helpers. getAdInfo builds a separate KML
 * payload carrying the game ID.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using TordeNo;
using Snippets;

namespace TordeNo.Networking
{
    class NetTools
    {
        /// <summary>
        /// Passed to the response queue so only replies of these types are taken here; a new case
        /// in processInmenuMessages also needs its type added to this list.
        /// </summary>
        static readonly String[] possibleMessageList = {
            "SET_NAME", "HELLO"
        };

        /// <summary>
        /// Reads tag after tag from the reply, reading each value with the reader call that matches
        /// its type.
        /// </summary>
        private static void processHello(byte[] byteArray){    
            KMLReader reader = new KMLReader();
            string tagStr = "";
            string attrStr;
            int attrInt = 0;
            KMLReaderStatus rdStatus;
            
            MemoryStream mstream = new MemoryStream(byteArray);
            reader.setInputStream(mstream);
            while(true){
                rdStatus = reader.readHeader(out tagStr, out attrInt);
                
                // Any status other than TAG_FOUND, such as the end of the stream, ends the loop,
                // so an empty reply changes nothing.
                if(rdStatus!=KMLReaderStatus.TAG_FOUND)
                    break;
                switch(tagStr){
                    case "id":{
                    	g.cfg.onlineID = reader.readInteger();
					}break;
					
					case "ip":{
						g.cfg.lastIP = reader.readString();
					}break;
					
					case "adList":{
						attrStr = reader.readString();
						// The string reaches the ad manager only when setAdvertString returns
						// true; if the manager does not exist yet, only the config keeps the new
						// string.
						if (g.cfg.adCfg.setAdvertString(attrStr))
						{
							if (g.dorrarenAdvertManager != null)
							{
								g.dorrarenAdvertManager.setAdvertConfiguration(attrStr, SetAdConf.Delayed);
							}
						}
					}break;

                    case "intList": {
                        attrStr = reader.readString();
                        if (g.cfg.intAdCfg.setAdvertString(attrStr))
                        {
                            if (g.intAdManager != null)
                            {
                                g.intAdManager.setAdvertConfiguration(attrStr);
                            }
                        }
                    } break;

					case "msg":{
						attrStr = reader.readString();
						Tools.asyncMessageBox("A Gamer Bear tells you...", attrStr);
					}break;
					
					case "country":{
						g.cfg.country = reader.readString();
					}break;
					
					case "selCountry":{
						attrStr = reader.readString();
						// A country already chosen is kept, so the server value only fills an
						// empty selection.
						if(String.IsNullOrEmpty(g.cfg.selectedCountry))
							g.cfg.selectedCountry = attrStr;
					}break;
					
					case "logLevel":{
						g.cfg.logLevel = reader.readInteger();
					}break;
					
					case "name":{
						attrStr = reader.readString();
						// The server name is applied only while the stored name is still unset, so
						// a name the player picked is not replaced.
						if(GTools.isUnsetPlayerName(g.cfg.playerName))
							g.cfg.playerName = attrStr;
					}break;

					case "oai":{
						attrStr = reader.readString();
						g.ownAds.setConfigurationString(attrStr);
						// The reload uses g.cfg.country as it is at this moment, so a country tag
						// placed later in the same reply is not seen here.
						g.ownAds.reloadOwnAdInformation(g.gameID, g.cfg.country);
					}break;
					
					case "time":{
						attrStr = reader.readString();
						ServerTime.setServerTime(attrStr);
					}break;

					case "eia": {

						g.cfg.allowInApp = reader.readBool();
					} break;

					case "iale": {

						g.cfg.iapLogErrors = reader.readBool();
					} break;

					case "iala": {

						g.cfg.iapLogAll = reader.readBool();
					} break;

					case "iaae": {

						g.cfg.iapAcumulateErrors = reader.readInteger();
					} break;

					default:{
						// Unknown tags are skipped so the reader stays aligned on the next header.
						reader.skip();
					}break;
				}
            }
        } 

        /// <summary>
        /// Returns a writer over a new MemoryStream holding only the gameID property; the caller
        /// owns both.
        /// </summary>
        public static KMLWriter getAdInfo()
        {
            KMLWriter kml;
            kml = new KMLWriter(new MemoryStream());
            kml.writeProperty("gameID", g.gameID);
            return kml;
        }

        /// <summary>
        /// Returns true when a SET_NAME or HELLO reply was taken and handled, and false when the
        /// queue held none.
        /// </summary>
        public static bool processInmenuMessages()
        {
            NetMessage msg = NetThread.getMessageFromResponseQueue(possibleMessageList);
            if (msg == null)
            {
                return false;
            }

            switch (msg.dataType)
            {
                case "SET_NAME":
                    {
                        String response;
                        // A null response means the request failed, and the player is asked to
                        // retry.
                        if (msg.response == null)
                        {
                            Snippets.Tools.asyncMessageBox("Online server", "There was an error setting your player name. Please retry.");    
                            return true;
                        }
                        else
                        {
                            response = System.Text.Encoding.UTF8.GetString(msg.response, 0, msg.response.Length);
                           
                            // The reply is split on spaces and its third word is a status code, so
                            // at least three words are expected. For example, "OK x 1" reports a
                            // renamed earlier name, and a reply not starting with "OK " whose
                            // third word is "2" reports that renaming is no longer allowed.
                            if (!response.StartsWith("OK "))
                            {
                                String[] responseSplitArgs = response.Split(' ');
                                if (responseSplitArgs[2].Equals("2"))
                                {
                                    Snippets.Tools.asyncMessageBox("Online server", "You're no longer allowed to change your name.");
                                }
                                else
                                {
                                    if (responseSplitArgs[2].Equals("3"))
                                    {
                                        Snippets.Tools.asyncMessageBox("Online server", "I'm a database newbie but I think your previous name was not really a name. I'm sure you know a lot more than me and will eventually find a bug, but you'll have to find another WP7 to continue testing SQL injection ;) ");
                                    }
                                    else
                                    {
                                        Snippets.Tools.asyncMessageBox("Online server", "There was an error setting your player name. Please retry.");
                                    }
                                }
                            }
                            else
                            {
                                String[] responseSplitArgs = response.Split(' ');
                                if (responseSplitArgs[2].Equals("1"))
                                {
                                    Snippets.Tools.asyncMessageBox("Online server", "A previous name was found inapropiated and was changed. Please do not submit inapropiated names again.");
                                }
                                else
                                {
                                    Snippets.Tools.asyncMessageBox("Online server", "Name changed");
                                }
                            }
                        }
                    }
                    return true;
                case "HELLO":
                    {
                        // A HELLO reply without data is still taken from the queue and counted as
                        // handled.
                        if (msg.response != null)
                            processHello(msg.response);
                    }return true;
                default:
                    break;
            }

            return false;
        }
    }
}
