using System.Collections.Generic;
using System.Linq;
using TordeNo;

namespace Snippets
{

  /*/////////////////////////////////////////////////////////////////////////*/

  /* TileData contains the necessary data for every tile. Tiles are 8x8 pixels.

  Currently we only need three bits of information:
  - bmpID: a reference to the bitmap file of 128x128 pixels tiles (a 16x16 matrix of tiles)
  - index: a reference to an 8x8 tile in that bitmap. The first byte tells the x value of the tile, and the second the y position of that tile. Total: 65536 tiles.
  - flags: two bits to indicate vertical and horizontal flip.
  */

  internal struct TileData
  {
    public byte flags;
    public byte bmpID;
    public ushort index;
  }

  /*/////////////////////////////////////////////////////////////////////////*/

  [System.Diagnostics.DebuggerDisplay("id:{id} name:{name} ZVal:{zValue}")]
  internal class TileLayer
  {
    public int id;
    public string name;
    /// <summary> Position of the layer, in map coordinates (not in world!) </summary>
    public int posX, posY;
    /// <summary> size of the layer, in tiles </summary>
    public int sizeX, sizeY;
    /** Speed vector of the layer used in parallax effects.
      (65536,65536) indicates same speed as scenario world.
      (32768,32768) indicates half the speed of the scenario world, that is, a double scroll rate in target coordinates!
      */
    public int speedX, speedY;
    public int zValue;
    private int color;
    public TileData[] data;

    /// <summary> Clones the layer. Not traditional deep copy since data is a reference to the same memory. </summary>
    public TileLayer clone()
    {
      return new TileLayer
      {
        id = this.id, name = this.name
      , posX = this.posX, posY = this.posY
      , sizeX = this.sizeX, sizeY = this.sizeY
      , speedX = this.speedX, speedY = this.speedY
      , zValue = this.zValue, color = this.color
      , data = this.data
      };
    }

    public bool create(int x, int y, int sx, int sy)
    {
      posX = x; posY = y;
      sizeX = sx; sizeY = sy;
      data = new TileData[sx * sy];

      return true;
    }

    public TileData getTileAt(int x, int y)
    {
      // Anything outside the layer reads as an empty tile with bmpID 255, the same marker used for
      // void cells, so callers never index past the array.
      if (x < 0 || y < 0 || x >= sizeX || y >= sizeY)
      {
        TileData ret;
        ret.bmpID = 255;
        ret.flags = 0;
        ret.index = 0;
        return ret;
      }

      // Tiles are stored row by row, so (x, y) lives at x + y * sizeX.
      return data[x + y * sizeX];
    }


    public void setTile(int x, int y, TileData td)
    {
      // Writes outside the layer are silently dropped rather than thrown.
      if (x < 0 || y < 0 || x >= sizeX || y >= sizeY)
        return;
      data[x + y * this.sizeX].bmpID = td.bmpID;
      data[x + y * this.sizeX].flags = td.flags;
      data[x + y * this.sizeX].index = td.index;
    }

    private List<TileListItem> gtl_workList = new List<TileListItem>();

    public bool loadFromBinary(byte[] binaryData)
    {
      int x, y;
      ByteStream bs = new ByteStream();

      // Each tile takes exactly four bytes (flags, bmpID, a 16-bit index), so a 10x5 layer needs
      // 200 bytes; any other length is rejected.
      if (binaryData.Count() != sizeX * sizeY * 4)
        throw new System.Exception("Error loading binary data from layers");

      bs = new ByteStream(binaryData);

      for (y = 0; y < this.sizeY; y++)
        for (x = 0; x < this.sizeX; x++)
        {
          // Only the two flip bits are kept from the stored flags byte.
          data[x + y * this.sizeX].flags = (byte)(bs.readU8() & 3);
          data[x + y * this.sizeX].bmpID = bs.readU8();
          data[x + y * this.sizeX].index = bs.readU16();
        }

      return true;
    }

    public uint getTileProperty(int x, int y, int nBit)
    {
      return getTileProperty(x, y, nBit, 1);
    }

    public uint getTileProperty(int x, int y, int nBit, int nBits)
    {
      TileData td = this.getTileAt(x, y);
      // Empty tiles have no bitmap and so report every property as 0.
      if (td.bmpID == 255)
        return 0;
      TileBmpInfo bmp = TordeNo.g.map.bmpList[td.bmpID];

      // The low byte of index is the tile column in the sheet and the high byte the row; index
      // 0x0305 is column 5, row 3.
      int px = td.index & 0xff;
      int py = (td.index >> 8) & 0xff;
      return bmp.getTileProperty(px, py, nBit, nBits);
    }

    /// <summary> Checks the space of the tile map pixels at x,y, with a wxh size </summary>
    /// <param name="oldY"> Previous Y value (just bottom side of the rectangle). Used for "crossing" tiles checks </param>
    public bool checkSpace(int x1, int y1, int x2, int y2, int oldX, int oldY)
    {
      // The right and bottom edges are exclusive, so they are pulled in by one to land on the last
      // covered pixel.
      x2--; y2--;

      // translate from world to layer space
      x1 = x1 - posX;
      x2 = x2 - posX;
      y1 = y1 - posY;
      y2 = y2 - posY;
      oldY = oldY - posY;

      // convert to tile space
      x1 = x1 >> 11;
      x2 = x2 >> 11;
      y1 = y1 >> 11;
      y2 = y2 >> 11;

      for (int y = y1; y <= y2; y++)
        for (int x = x1; x <= x2; x++)
        {
          int ix, iy;
          uint tileProperty;
          TileData td = getTileAt(x, y);
          if (td.bmpID != 255)
          {

            ix = (td.index) & 0xff;
            iy = (td.index >> 8) & 0xff;

            TileBmpInfo bmp = TordeNo.g.map.bmpList[td.bmpID];
            tileProperty = bmp.getTileProperty(ix, iy, (int)TileProp.SOLID, 1);
            if (tileProperty != 0)
            {
              // Bit 128 is tested after the flags were masked to two bits on load, so it only
              // matters for tiles set through setTile.
              if ((td.flags & 128) != 0) // Simple invisible blocks
                return false;

              // A solid tile without the vertical-passage property always blocks.
              tileProperty = bmp.getTileProperty(ix, iy, (int)TileProp.VERTICAL_PASSAGE, 1);
              if (tileProperty == 0) // no crossing property
                return false;

              // crosses tile if the layer bottom goes from outside and stops inside
              if (oldY <= (y << 11))
                return false;
            } // solid tiles

          } // valid tiles here
        } // move along x and y


      return true;
    }



    public List<TileListItem> getTileList(int px, int py, int w, int h, int whoami, bool includeVoidTiles)
    {
      gtl_workList.Clear();

      // Only layers moving at world speed (65536) share world coordinates; parallax layers never
      // report tiles.
      if (this.speedX != 65536)
        return gtl_workList;

      if (this.speedY != 65536)
        return gtl_workList;

      // translate from world to layer space
      px = px - posX;
      py = py - posY;

      // convert to tile space
      int x1 = px >> 11;
      int y1 = py >> 11;
      int x2 = ((px + w - 1) >> 11);
      int y2 = ((py + h - 1) >> 11);

      for (int y = y1; y <= y2; y++)
        for (int x = x1; x <= x2; x++)
        {
          TileData td = getTileAt(x, y);
          if (!includeVoidTiles)
            if (td.bmpID == 255)
              continue; // quit empty tiles

          TileListItem tli;
          // whoami is the layer's position in the map's layer list, stored so callers can find the
          // layer again.
          tli.nLayer = whoami;
          tli.posX = x;
          tli.posY = y;

          // The same list instance is returned and cleared on every call, so callers must copy it
          // before calling again.
          gtl_workList.Add(tli);
        }

      return gtl_workList;
    }

  }


  /*/////////////////////////////////////////////////////////////////////////*/

  internal struct TileListItem
  {
    public int nLayer;
    public int posX, posY;
  }
}
