/*
 * Loads sprite animation data and describes tile bitmaps. `Animation2D.loadSpriteData` reads a
 * tagged file through `KMLReader` in two loops. The first loop fills `bmpList` from bitmap headers
 * and builds `MacroSprite`s from `SubSprite` rows until `/macroSpriteList`. The second loop builds
 * `Sequence`s of `FrameData` rows. `TileBmpInfo` treats its bitmap as a grid of 8-pixel tiles,
 * each with a 32-bit property word, and holds named `TileBmpSubtileInfo` rectangles that
 * `getLimitingData` checks tile edges against.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Snippets;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets {

	class SubSprite {
		public int x;
		public int y;
		public int w;
		public int h;
		public int tx;
		public int ty;
		public int flipInfo;
		public int texIndex;
	};
	class MacroSprite {
		public List<SubSprite> subspriteList;
		public string name;

		public MacroSprite() {
			subspriteList = new List<SubSprite>();
		}
	};
	class Sequence {
		public string name;
		public List<FrameData> frame;

		public Sequence() {
			frame = new List<FrameData>();
		}
	};

	class Animation2D {
		public List<MacroSprite> spriteList;
		public List<Sequence> seqList;
		public List<Texture2DWithIndex> bmpList;

		public Animation2D() {
			spriteList = new List<MacroSprite>();
			bmpList = new List<Texture2DWithIndex>();
			seqList = new List<Sequence>();
		}

		/// <summary>
		/// Returns false when the file can't be opened or the reader hits end of file in either
		/// loop. It returns true only when the second loop stops on some other non-Consumed status.
		/// Unhandled headers are skipped, so unknown blocks don't stop parsing.
		/// </summary>
		public bool loadSpriteData(string filename) {
			KMLReader reader = new KMLReader();
			string block = "";
			string file;
			int intVal = 0;
			Texture2DWithIndex bmpDta;
			KMLReaderStatus retVal;
			MacroSprite sprite = null;
			Sequence seq = null;

			MemoryStream m = FileIO.readContentFile(filename);
			if (m == null) return false;
			reader.setInputStream(m);

			while (true) {
				retVal = reader.readHeader(out block, out intVal);
				if (retVal == KMLReaderStatus.EndOfFile)
					return false;
				if (retVal != KMLReaderStatus.Consumed)
					break;

				if (block == "/macroSpriteList")
					break;

				switch (block) {
					case "version":
						// A version other than 2 throws instead of returning false.
						if (reader.readInteger() != 2)
							throw new Exception("La versio del fitxer .sas no es la 2. Convertir!");
						break;
					case "bitmap":
						reader.readInteger();
						break;
					case "filename":
						{
							// Either known path prefix is cut off along with the file extension,
							// so the remaining name is what `safeLoadTexture2D` gets. Bitmaps are
							// appended in the order they appear in the file.
							file = reader.readString();
							//remove cuack init
							if (file.StartsWith("O:/ppcfiles/krusty/")) {
								file = file.Substring(19);
								file = cpp.removeExtension(file);
							}

							if (file.StartsWith("T:/")) {
								file = file.Substring(3);
								file = cpp.removeExtension(file);
							}
							bmpDta.tex = Snippets.Tools.safeLoadTexture2D(file);
							bmpDta.filename = file;
							// `batchTexIndex` starts at -1 for every loaded bitmap.
							bmpDta.batchTexIndex = -1;
							bmpList.Add(bmpDta);
							break;
						}
					case "macroSprite":
						// The integer after the header is read only to consume it; `intVal` is
						// overwritten. `Name` and `subSprite` rely on this `sprite` having been
						// created first.
						intVal = reader.readInteger();
						sprite = new MacroSprite();
						break;

					case "/macroSprite":
						spriteList.Add(sprite);
						break;

					// The sprite name tag is capitalised, unlike the sequence tag `name` in the
					// second loop.
					case "Name":
						sprite.name = reader.readString();
						break;
					case "subSprite":
						// Eight whitespace-separated integers in the order x, y, w, h, tx, ty,
						// flipInfo, texIndex; for example "0 0 16 16 4 4 0 1".
						var data = reader.readString().Split();
						SubSprite ss = new SubSprite();
						ss.x = cpp.atoi(data[0]);
						ss.y = cpp.atoi(data[1]);
						ss.w = cpp.atoi(data[2]);
						ss.h = cpp.atoi(data[3]);
						ss.tx = cpp.atoi(data[4]);
						ss.ty = cpp.atoi(data[5]);
						ss.flipInfo = cpp.atoi(data[6]);
						ss.texIndex = cpp.atoi(data[7]);
						sprite.subspriteList.Add(ss);
						break;
					default:
						reader.skip();
						break;
				}
			}
			while (true) {
				retVal = reader.readHeader(out block, out intVal);
				if (retVal == KMLReaderStatus.EndOfFile)
					return false;
				if (retVal != KMLReaderStatus.Consumed)
					break;

				switch (block) {
					case "seq":
						seq = new Sequence();
						intVal = reader.readInteger();
						break;

					case "/seq":
						seqList.Add(seq);
						break;

					case "name":
						seq.name = reader.readString();
						break;

					case "frame":
						{
							// Three whitespace-separated integers: sprite number, time to next
							// frame, flags; for example "2 100 0".
							var data = reader.readString().Split();
							FrameData fd = new FrameData();
							fd.nSprite = Snippets.cpp.atoi(data[0]);
							fd.timeToNext = Snippets.cpp.atoi(data[1]);
							fd.flags = Snippets.cpp.atoi(data[2]);
							seq.frame.Add(fd);
							break;
						}
					default:
						reader.skip();
						break;
				} //switch
			} //while

			return true;
		}
	}

	class TileBmpSubtileInfo {
		public string name;
		public int x, y, w, h;

		/// <summary>
		/// All four flags are reset first, then each is set when tile position (tx, ty) sits on
		/// that edge of this rectangle. Right and bottom edges are one 8-pixel tile in: with x=16
		/// and w=32, left is tx=16 and right is tx=40.
		/// </summary>
		public void getLimitingData(int tx, int ty, ref bool up, ref bool down, ref bool left, ref bool right) {
			up = down = left = right = false;

			if (ty == y) {
				up = true;
			}
			if (tx == x) {
				left = true;
			}
			if (ty == y + h - 8) {
				down = true;
			}
			if (tx == x + w - 8) {
				right = true;
			}
		}
	}

	class TileBmpInfo {
		public int index;
		public string filename;
		public Texture2D tex;
		public List<TileBmpSubtileInfo> subtileList = new List<TileBmpSubtileInfo>();
		public int originalWidth, originalHeight;
		uint[] tileProperties;
		public bool isLightmap;

		/// <summary>
		/// Returns the first subtile whose rectangle contains the point, with left and top
		/// inclusive and right and bottom exclusive, so list order decides overlaps; null if none.
		/// </summary>
		public TileBmpSubtileInfo buscaBlocContinent(int x, int y) {
			for (int i = 0; i < subtileList.Count(); i++) {
				if (subtileList[i].x <= x && subtileList[i].y <= y &&
					subtileList[i].x + subtileList[i].w > x && subtileList[i].y + subtileList[i].h > y)
					return subtileList[i];
			}
			return null;
		}

		public void loadTileProperties(string filename) {
			// Needs `originalWidth` and `originalHeight` set beforehand; a 64x32 bitmap gives 8*4
			// = 32 tiles. The array is allocated before the file is opened, so a missing file
			// leaves every property 0.
			int numTiles = (originalWidth / 8) * (originalHeight / 8);
			tileProperties = new uint[numTiles];
			byte[] dataBuffer = new byte[4];
			var stream = FileIO.readContentFile(filename);
			if (stream == null) return;
			stream.Read(dataBuffer, 0, 4);//8765
			stream.Read(dataBuffer, 0, 4);//versio 1
			for (int i = 0; i < numTiles; i++) {
				//legacy: bytes d'abaix son sols SUP, ESQ de moment
				stream.Read(dataBuffer, 0, 4);
				tileProperties[i] = dataBuffer[0];
				tileProperties[i] += dataBuffer[1] * 256u;
				tileProperties[i] += dataBuffer[2] * 256u * 256u;
				tileProperties[i] += dataBuffer[3] * 256u * 256u * 256u;
			}
		}

		public uint getTileProperty(int x, int y, int nbit) {
			return getTileProperty(x, y, nbit, 1);
		}
		/// <summary>
		/// Takes x and y in tiles and returns 0 outside the grid. Otherwise it extracts `nBits`
		/// bits starting at bit `nbit`: with prop 0xB0, nbit 4 and nBits 2, the mask is 3 and (0xB0
		/// &gt;&gt; 4) &amp; 3 = 3.
		/// </summary>
		public uint getTileProperty(int x, int y, int nbit, int nBits) {
			if (x < 0 || x >= (originalWidth >> 3)) return 0;
			if (y < 0 || y >= (originalHeight >> 3)) return 0;
			var realWidth = (originalWidth >> 3);

			var prop = tileProperties[x + y * realWidth];

			var mask = (1 << nBits) - 1;
			return (uint)((prop >> nbit) & mask);
		}
	};
} //namespace
