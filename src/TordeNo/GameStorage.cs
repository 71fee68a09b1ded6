/*
 * Persists game data through FileIO. The config, stats and progress globals go encrypted into a
 * roaming file, pending network messages go into an unencrypted local file, and a snapshot of the
 * level in play, the tombstone, goes compressed and encrypted into a local file. Loading reverses
 * each pipeline and writes straight into the g globals, and loadTombstone erases the tombstone
 * after a successful restore.
 */
using System;
using System.IO;
using System.Linq;
using TordeNo.Networking;
using Snippets;

namespace TordeNo
{
	class GameStorage
	{
		public static void saveData()
		{
			// Saving is skipped until a load has passed, since writing earlier would put in-memory
			// defaults over the stored file.
			if(!g.loadPassed)
				return;
			//writes data into isolated storage
			
			MemoryStream ms = new MemoryStream();
			KMLWriter writer = new KMLWriter(ms);
			writer.writeSerializedProperty("cfg", g.cfg);
			writer.writeSerializedProperty("stats", g.stats);
			writer.writeSerializedProperty("progress", g.progress);
			// The file name is also passed to the encryption call, and loadData passes the same
			// name when decrypting.
			FileIO.writeRoamingFile("commonData.kml", MemoryStreamEncryption.getEncryptedMemoryStream(ms, "commonData.kml"));
		}


		public static void loadData()
		{
			MemoryStream ms = FileIO.readRoamingFile("commonData.kml");
			if(ms != null)
				ms = MemoryStreamEncryption.getDecryptedMemoryStream(ms, "commonData.kml");
			
			// A missing or undecryptable file only resets progress; cfg and stats keep the values
			// they already hold.
			if(ms == null)
			{
				g.progress = new GameProgress();
				return;
			}

			KMLReader reader = new KMLReader(ms);

			while(true)
			{
				string propertyName;
				int propertySize;
				// Each header names one property; the loop ends at end of file or on any status
				// other than Ok.
				var res = reader.readHeader(out propertyName, out propertySize);
				if(res == KMLReaderStatus.Eof)
					return;
				else if(res != KMLReaderStatus.Ok)
					return;

				switch(propertyName)
				{
				case "cfg":
					// A property that does not deserialize to the expected type becomes a fresh
					// default object instead of null.
					g.cfg = reader.readSerializedProperty(typeof(GameConfig)) as GameConfig;
					if(g.cfg == null)
						g.cfg = new GameConfig();
					break;
				case "stats":
					g.stats = reader.readSerializedProperty(typeof(Stats)) as Stats;
					if(g.stats == null)
						g.stats = new Stats();
					break;
				case "progress":
					g.progress = reader.readSerializedProperty(typeof(GameProgress)) as GameProgress;
					if(g.progress == null)
						g.progress = new GameProgress();
					break;
				}
			}
		}

		public static void saveNetworkThreadData()
		{
			KMLWriter writer = new KMLWriter();
			try
			{
				MemoryStream ms = new MemoryStream();
				writer.setOutputStream(ms);
				NetThread.saveImportantMessages(writer);
				FileIO.writeLocalFile("netData.kml", ms);
			}
			catch (Exception ex)
			{
				// Failures are only logged at level 9 and never reach the caller.
				NetSend.debugLog(9, ex.ToString(), "DEBUG_LOG");
			}
		}

		public static void loadNetworkThreadData()
		{
			KMLReader reader = new KMLReader();
			try
			{
				MemoryStream ms = FileIO.readLocalFile("netData.kml");
				if(ms == null)
					return;
				
				reader.setInputStream(ms);
				NetThread.loadImportantMessages(reader);
			}
			catch (Exception ex)
			{
				NetSend.debugLog(9, ex.ToString(), "DEBUG_LOG");
			}
		}

		public static bool loadTombstone()
		{
			try
			{
				MemoryStream ms = FileIO.readLocalFile("tombstone.kml");
				if(ms == null)
					return false;
				
				ms = MemoryStreamEncryption.getDecryptedMemoryStream(ms, "tombstone.kml");
				if(ms == null)
					return false;
				
				ms = GZipTools.getDecompressedStream(ms);
				if(ms == null)
					return false;
				
				KMLTree tree = KMLTree.createKMLTree(ms);
				g.currentWorld = tree.getInt("nWorld", -1);
				g.currentLevel = tree.getInt("nLevel", -1);
				// loadLevel runs before the saved level is read because getFromUnserializedObject
				// is handed the freshly loaded g.level.
				g.game.loadLevel();
				g.partida = tree.getSerializedProperty("partida", typeof(Partida)) as Partida;
				g.interPartida = tree.getSerializedProperty("interPartida", typeof(InterPartida)) as InterPartida;
				g.player = tree.getSerializedProperty("player", typeof(Player)) as Player;

				var savedLevel = tree.getSerializedProperty("level", typeof(Level)) as Level;
				savedLevel.getFromUnserializedObject(g.level);
				g.level = savedLevel;
				g.player.setPlayerModel();

				for(int n=0; n < g.level.objectList.Count(); n++)
					g.level.setGraphic(g.level.objectList[n]);
				
				// Erasing before initPlay means each snapshot restores only once.
				eraseTombstone();
				g.mainFSM.initPlay();
				
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static void saveTombstone()
		{
			KMLWriter writer = new KMLWriter();
			try
			{
				MemoryStream ms = new MemoryStream();
				writer.setOutputStream(ms);
				
				// The values sit between tombstone and /tombstone markers, and loadTombstone
				// fetches each one by its name.
				writer.writeProperty("tombstone");
				writer.writeProperty("nLevel", g.currentLevel);
				writer.writeProperty("nWorld", g.currentWorld);
				writer.writeSerializedProperty("partida", g.partida);
				writer.writeSerializedProperty("interPartida", g.interPartida);
				writer.writeSerializedProperty("player", g.player);
				writer.writeSerializedProperty("level", g.level);
				writer.writeProperty("/tombstone");

				// Compression comes before encryption, so loadTombstone decrypts first and then
				// decompresses.
				ms = GZipTools.getCompressedStream(ms);
				ms = MemoryStreamEncryption.getEncryptedMemoryStream(ms, "tombstone.kml");
				
				FileIO.writeLocalFile("tombstone.kml", ms);
			}
			catch(Exception ex)
			{
				ex.unused();
			}
		}

		public static void eraseTombstone()
		{
			FileIO.eraseLocalFile("tombstone.kml");
		}

		public static bool isTombstoneAvailable()
		{
			// Only checks that the file exists; loadTombstone can still fail on its contents.
			return FileIO.localFileExists("tombstone.kml");
		}
	}
}
