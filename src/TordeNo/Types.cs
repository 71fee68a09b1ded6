/*
 * Enums naming the kinds of map objects and the tile property bits, plus small data holders for
 * points, animation frames and textures. TileProp values are bit numbers passed to
 * getTileProperty: SOLID reads bit 0 and VERTICAL_PASSAGE bit 3. Bit 2 has no name here, though a
 * caller may still ask for it by number. Every enum member is given an explicit value, so its
 * number stays fixed whatever order the members appear in.
 */
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo
{
  public enum ObjectType
  {
    PEDRA_AGAFABLE = 0,
    PLAYER_START = 1,
    RAT_START = 2,
    RAT_END = 3,
    TELEPORT = 4,
    UL_TUBE = 5,
    UR_TUBE = 6,
    DL_TUBE = 7,
    DR_TUBE = 8,
    LIFT1 = 9,
    THROW_UP = 10,
    THROW_RIGHT = 11,
    THROW_DOWN = 12,
    THROW_LEFT = 13,
    BOMB = 14,
    SWITCH = 15,
    DOOR_BLUE = 16,
    DOOR_RED = 17,
    DOOR_GREEN = 18,
    NOTIFY = 19,
    VERTICAL_TUBE = 20,
    HORIZONTAL_TUBE = 21,
    PEDRA_NO_AGAFABLE = 22,
    CARGOL = 23,
    SHOP = 24,
    ENEMY1 = 25,
    ENEMY2 = 26,
    EGG = 27,
  }

  internal struct Punt2D
  {
    public int x;
    public int y;
  }

  public enum TileProp
  {
    SOLID = 0,
    TRANSPARENCY = 1,
    VERTICAL_PASSAGE = 3,
    LAUNCH_UP = 4,
    LAUNCH_RIGHT = 5,
    LAUNCH_DOWN = 6,
    LAUNCH_LEFT = 7,
    HORIZONTAL_RAT_PASSAGE = 8,
    VERTICAL_RAT_PASSAGE = 9,
    RAT_PASSAGE_UP_LEFT = 10,
    RAT_PASSAGE_UP_RIGHT = 11,
    RAT_PASSAGE_DOWN_LEFT = 12,
    RAT_PASSAGE_DOWN_RIGHT = 13,
    DESTRUCTIBLE = 14,
    DAMAGE_ON_WALK = 15,
    DOOR_GENERATOR = 16,
    DOOR_SWITCH = 17,
  }
}

namespace Snippets
{
  internal struct FrameData
  {
    public int nSprite;
    public int timeToNext;
    public int flags;
  }

  internal struct Texture2DWithIndex
  {
    public Texture2D tex;
    public int batchTexIndex;
    public string filename;
  }
}
