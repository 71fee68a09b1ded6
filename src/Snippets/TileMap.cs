/*
 * Loads a tile map from a keyword-structured content file into a list of layers, sorted by
 * descending z value. The first "tsd" entry also loads a bitmap index and its sub-tile metrics.
 * loadTextures turns each listed bitmap into a texture twice as large, in which every 8x8 tile
 * sits in a 10x10 cell with a one-pixel border. That border is taken from neighbouring pixels or,
 * at a sub-tile edge, from the tile's own edge pixels; lightmap bitmaps are recoloured on the way.
 * Collision checks and tile queries then fan out over the loaded layers: checkSpace asks each
 * full-speed layer and stops at the first refusal, and getTileList joins each layer's tiles into
 * one reused list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
  internal class TileMap
  {
    private string bmpIndexFile;
    private string ingameObjectFile;

    // tile count in bitmap
    private int[] conversionTableX = new int[] { -1, 0, 1, 2, 3, 4, 5, 6, 7, 8 };
    /// <summary>
    /// Same scheme as conversionTableX for rows; both arrays are instance state overwritten per
    /// tile, so their edge values only hold for the tile being processed.
    /// </summary>
    private int[] conversionTableY = new int[] { -1, 0, 1, 2, 3, 4, 5, 6, 7, 8 };
    /// <summary>
    /// After loadMap this list is sorted by descending zValue, and a layer's index here is the
    /// nLayer number reported by getTileList.
    /// </summary>
    public List<TileLayer> layerList = new List<TileLayer>();
    /// <summary>
    /// Position in this list equals the bmpID read from the index file, which is what
    /// TileData.bmpID refers to.
    /// </summary>
    public List<TileBmpInfo> bmpList = new List<TileBmpInfo>();

    public TileMap()
    {
    }

    /// <summary>
    /// Returns true at once if any bitmap is already listed, so a later map's index file is never
    /// read; otherwise it returns false when the reader reports end of file and true when it stops
    /// on any other non-OK status.
    /// </summary>
    public bool loadBmpIndexFile(string filename)
    {
      string real_filename = "Content/" + filename;
      // only load once
      if (bmpList.Count() > 0)
        return true;

      bmpList.Clear();
      KMLReader kmlr = new KMLReader();
      string keyword = "";
      KMLReaderStatus stat;
      int bsize = 0;
      TileBmpInfo tbi = null;
      string baseDir = "";


      var rs = FileIO.readContentFile(real_filename);

      if (rs == null)
        return false;

      kmlr.setInputStream(rs);

      while (true)
      {
        stat = kmlr.readHeader(out keyword, out bsize);
        if (stat == KMLReaderStatus.ENDFILE)
          return false;

        if (stat != KMLReaderStatus.OK)
          break;

        switch (keyword)
        {
          case "baseDir":
            baseDir = kmlr.readString();
            break;

          // Entries must arrive numbered 0, 1, 2... because the index is compared with the current
          // list length.
          case "bmpID":
            tbi = new TileBmpInfo();
            tbi.index = kmlr.readInteger();
            if (tbi.index != bmpList.Count())
              throw new System.Exception("Error: bmp list not consecutive");
            break;

          // Only a name entry adds the pending record, so a bmpID with no following name is
          // dropped and the next bmpID must repeat the same number.
          case "name":
            tbi.filename = baseDir + kmlr.readString();
            bmpList.Add(tbi);
            break;
        }
      }

      return true;
    }

    /// <summary>
    /// Reads the .sii file sharing the index file's base name. Every bitmap's sub-tile list is
    /// cleared first, even if the file cannot be read, so a reload replaces rather than appends.
    /// </summary>
    public bool loadBmpSubtileFile(string filename)
    {
      string real_filename = "Content/" + filename;
      real_filename = real_filename.removeExtension();
      real_filename = real_filename + ".sii";

      KMLReader kmlr = new KMLReader();
      string keyword = "";
      KMLReaderStatus stat;
      int bsize = 0;
      int i = 0;
      TileBmpSubtileInfo tbi = null;

      int bmpID = 0;

      for (i = 0; i < bmpList.Count(); i++)
        bmpList[i].subtileList.Clear();

      var rs = FileIO.readContentFile(real_filename);
      if (rs == null)
        return false;

      kmlr.setInputStream(rs);

      // subImageID starts a record, name and metrics fill it, bmpID picks the target bitmap and
      // flags commits the record to it; bmpID carries over to later records until changed.
      while (true)
      {
        stat = kmlr.readHeader(out keyword, out bsize);
        if (stat == KMLReaderStatus.ENDFILE)
          return false;

        if (stat != KMLReaderStatus.OK)
          break;

        switch (keyword)
        {
          case "subImageID":
            tbi = new TileBmpSubtileInfo();
            int subtileID = kmlr.readInteger();
            break;

          case "name":
            tbi.name = kmlr.readString();
            break;

          case "bmpID":
            bmpID = kmlr.readInteger();
            break;

          // Four whitespace-separated integers: pixel x, y, width and height of the sub-tile
          // within its bitmap.
          case "metrics":
            string metrics = kmlr.readString();
            string[] metricstrings = metrics.Split();
            tbi.x = metricstrings[0].atoi();
            tbi.y = metricstrings[1].atoi();
            tbi.w = metricstrings[2].atoi();
            tbi.h = metricstrings[3].atoi();
            break;

          case "flags":
            int flags = kmlr.readInteger();

            // A record whose bmpID is outside the loaded bitmap list is not stored anywhere.
            if (bmpID >= 0)
              if (bmpID < bmpList.Count())
                bmpList[bmpID].subtileList.Add(tbi);
            break;
        }
      }

      return true;
    }

    /// <summary>
    /// Entries after a "layer" entry apply to that layer; metrics must come before layerData, since
    /// create allocates the tile array that loadFromBinary fills and checks against. The loop ends
    /// on the first non-OK status, end of file included.
    /// </summary>
    public bool loadMap(string filename)
    {
      KMLReader kmlr = new KMLReader();
      string keyword = "";
      string str;
      KMLReaderStatus stat;
      int bsize = 0;
      TileLayer curLayer = null;

      layerList.Clear();


      var rs = FileIO.readContentFile(filename);

      if (rs == null)
        return false;

      kmlr.setInputStream(rs);
      while (true)
      {
        stat = kmlr.readHeader(out keyword, out bsize);
        if (stat != KMLReaderStatus.OK)
          break;

        switch (keyword)
        {
          case "tsd": // data set file name
            bmpIndexFile = kmlr.readString();
            // Replace backslashes 
            bmpIndexFile = bmpIndexFile.Replace('\\','/');
            loadBmpIndexFile(bmpIndexFile);
            // Given the same name; the sub-tile loader swaps the extension for ".sii".
            loadBmpSubtileFile(bmpIndexFile);
            break;

          case "ios": // ingame objects file name
            ingameObjectFile = kmlr.readString();
            break;

          case "layer":
            int id = kmlr.readInteger();
            curLayer = new TileLayer();
            curLayer.id = id;
            layerList.Add(curLayer);
            break;

          case "name":
            curLayer.name = kmlr.readString();
            break;

          case "speed":
            {
              str = kmlr.readString();
              var seps = str.Split();
              curLayer.speedX = seps[0].atoi();
              curLayer.speedY = seps[1].atoi();
            }
            break;

          case "metrics":
            {
              str = kmlr.readString();
              var seps = str.Split();

              int[] metrics = new int[4];
              for (int x = 0; x < 4; x++)
                metrics[x] = Int32.Parse(seps[x]);

              curLayer.create(metrics[0], metrics[1], metrics[2], metrics[3]);

            }
            break;

          case "zValue":
            curLayer.zValue = kmlr.readInteger();
            break;

          case "layerData":
            {
              byte[] binaryData = new byte[bsize];
              // bsize from the header is the block length, which loadFromBinary requires to be
              // exactly 4 bytes per tile.
              kmlr.readBinaryData(binaryData, bsize);
              curLayer.loadFromBinary(binaryData);
            }
            break;

          default:
            kmlr.skip();
            break;
        }
      }

      // Higher zValue first; equal values order by descending name, so with equal z "b" comes
      // before "a".
      layerList.Sort((layer1, layer2) =>
          { return layer2.zValue != layer1.zValue ? layer2.zValue.CompareTo(layer1.zValue) : layer2.name.CompareTo(layer1.name); });
      return true;
    }

    /// <summary>
    /// Only red matters except for the magenta test: magenta or zero alpha gives full transparency,
    /// red exactly 128 gives transparent black, red below 128 gives black with alpha (128 - R) * 3
    /// capped at 255 (R=100 gives 84, R=0 gives 255), and anything brighter gives opaque red.
    /// </summary>
    private Color getLightmappedColor(Color col)
    {

      if (col.R == 255 && col.G == 0 && col.B == 255 || col.A == 0)
      { // Do NOT have lightmap, return transparent
        col = new Color(0, 0, 0, 0);
      }
      else if (col.R == 128)
      { // transparent pixels return black 
        col.A = 0;
        col.R = 0;
        col.G = 0;
        col.B = 0;
      }
      else if (col.R < 128)
      {   // Darker pixels
        int val = ((128 - col.R) * 3);
        if (val < 0) val = 0;
        if (val > 255) val = 255;

        col.A = (byte)(val);
        col.R = 0;
        col.G = 0;
        col.B = 0;

      }
      else
      {             // Lighter pixels
        col.A = 255;
        col.R = 255;
        col.G = 0;
        col.B = 0;
      }

      return col;
    }

    /// <summary> Processes a tile relocating it. </summary>
    ///
    /// <param name="srcTex"> [in] The source tex. </param>
    /// <param name="texturaIn"> The texturain. </param>
    /// <param name="dstTex"> [in] The dst tex. </param>
    /// <param name="texturaOut"> The texturaout. </param>
    /// <param name="tileX"> [in] The tile x coordinate. </param>
    /// <param name="tileY"> [in] The tile y coordinate. </param>
    private void processTile(Texture2D srcTex, Color[] texturaIn, Texture2D dstTex, Color[] texturaOut,
      int tileX, int tileY, bool isLightmap, int nBmp)
    {
      int px, py, ox, oy, x, y;

      // Looks up the sub-tile holding the tile's top-left pixel. If the tile lies on that
      // sub-tile's edge, the border repeats its own edge pixels; for example, with ts.x=16 and
      // w=24, tileX=2 is the left edge and tileX=4 the right (16+24-8=32).
      TileBmpSubtileInfo ts = bmpList[nBmp].buscaBlocContinent(tileX * 8, tileY * 8);
      if (ts != null)
      {
        if (ts.x == tileX * 8) conversionTableX[0] = 0; else conversionTableX[0] = -1;
        if (ts.x + ts.w - 8 == tileX * 8) conversionTableX[9] = 7; else conversionTableX[9] = 8;
        if (ts.y == tileY * 8) conversionTableY[0] = 0; else conversionTableY[0] = -1;
        if (ts.y + ts.h - 8 == tileY * 8) conversionTableY[9] = 7; else conversionTableY[9] = 8;
      }
      else
      {
        conversionTableX[0] = conversionTableY[0] = -1;
        conversionTableX[9] = conversionTableY[9] = 8;
      }

      // Output pixel (px,py) of tile (tileX,tileY) lands at (tileX*10+px, tileY*10+py), so tile
      // (1,0) fills columns 10 to 19.
      for (py = 0; py < 10; py++)
        for (px = 0; px < 10; px++)
        {
          ox = conversionTableX[px] + (tileX * 8);
          oy = conversionTableY[py] + (tileY * 8);
          x = px + tileX * 10;
          y = py + tileY * 10;

          Color c;
          // Border pixels beyond the source texture become magenta, which a lightmap then turns
          // transparent.
          if (ox < 0 || oy < 0 || ox >= srcTex.Width || oy >= srcTex.Height)
            c = Color.Magenta;
          else
            c = texturaIn[ox + oy * srcTex.Width];
          if (isLightmap)
          {
            c = getLightmappedColor(c);
          }

          texturaOut[x + y * dstTex.Width] = c;
        }
      return;
    }
    /// <summary>
    /// The parameter hides the field of the same name. Any filename containing "ightma" is marked
    /// as a lightmap, and bitmaps with a texture already set are skipped.
    /// </summary>
    public void loadTextures(GraphicsDevice gd, List<TileBmpInfo> bmpList)
    {
      for (int i = 0; i < bmpList.Count(); i++)
      {
        // is lightmap tester - optimization
        if (bmpList[i].filename.IndexOf("ightma") != -1)
          bmpList[i].isLightmap = true;

        // Only load if not loaded before
        if (bmpList[i].tex != null)
          continue;
        // Exclude null textures (use empty Non null textures)
        if (i == 6 || i == 7 || i == 15 || i == 16 || i == 17)
          continue;

        try
        {
          bmpList[i].tex = null;
            Texture2D tex = Tools.safeLoadTexture2D(bmpList[i].filename.removeExtension());
          Color[] bmp = new Color[tex.Width * tex.Height];
          tex.GetData<Color>(bmp);

          // Doubling both sides leaves room for 10/8 scaling: a 128x128 source yields 16x16 cells
          // of 10 pixels, filling 160x160 of the 256x256 result. Only whole 8-pixel tiles are
          // copied.
          Texture2D ret = new Texture2D(gd, tex.Width * 2, tex.Height * 2);
          Color[] retBmp = new Color[ret.Width * ret.Height];

          // Move tiles!
          for (int y = 0; y < (tex.Height / 8); y++)
            for (int x = 0; x < (tex.Width / 8); x++)
              processTile(tex, bmp, ret, retBmp, x, y, bmpList[i].isLightmap, i);

          ret.SetData<Color>(retBmp);

          bmpList[i].tex = ret;
          bmpList[i].originalWidth = tex.Width;
          bmpList[i].originalHeight = tex.Height;

          // Tile properties come from a ".tpr" file beside the bitmap and are read only after its
          // texture has loaded.
          string tpr_name = bmpList[i].filename.removeExtension() + ".tpr";
          bmpList[i].loadTileProperties(tpr_name);

        }
        catch (ContentLoadException e)
        {
          // SO! I do believe there are textures that do not exist
          TordeNo.g.log(e.ToString());
          // A failed load leaves tex null, so a later call tries that bitmap again.
          continue;
        }
      }
    }



    /// <summary>
    /// Treats x as the horizontal centre and y as the bottom of the box. For example, x=1000,
    /// w=200, y=5000, h=300 gives 900..1100 by 4700..5000; the layer then lowers both upper bounds
    /// by one and shifts right by 11 to reach tiles.
    /// </summary>
    public bool checkSpace(int x, int y, int w, int h, int oldX, int oldY)
    {
      int x1 = x - (w >> 1);
      int x2 = x + (w >> 1);
      y -= h;
      int y2 = y + h;

      for (int i = 0; i < layerList.Count(); i++)
      {
        TileLayer layer = layerList[i];
        // Currently, only the default speed layers have collisions. The rest are deep background
        if (layer.speedX == 65536 && layer.speedY == 65536)
        {
          // Any one layer refusing ends the check; layers moving at another speed never block.
          bool goodSpace = layer.checkSpace(x1, y, x2, y2, oldX, oldY);
          if (!goodSpace)
            return false;
        } // 1x speed

      } // move along layers

      return true;

    }

    /// <summary>
    /// Reused on every call, so the returned list is only valid until the next getTileList call.
    /// </summary>
    private List<TileListItem> gtl_workList = new List<TileListItem>();

    public List<TileListItem> getTileList(int x, int y, int w, int h, bool includeVoidTiles = false)
    {
      gtl_workList.Clear();
      for (int i = 0; i < layerList.Count(); i++)
      {
        // Layers also reuse their own list, which is why items are copied out here before the next
        // layer overwrites it; layers not at full speed return nothing.
        List<TileListItem> lst = layerList[i].getTileList(x, y, w, h, i, includeVoidTiles);
        foreach (TileListItem tli in lst)
          gtl_workList.Add(tli);
      }

      return gtl_workList;
    }

  } // class tilemap
} // namespace
