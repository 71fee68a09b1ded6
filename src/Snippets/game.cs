/*
 * Base types for touch widgets: a widget owns a rectangle in its parent's coordinates, tests
 * points against it, and forwards gestures with coordinates made relative to that rectangle's
 * top-left corner; the button raises OnTap for tap gestures only.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Snippets
{

  abstract class GMWidget
  {
    public string id = "";

    // Widget location within parent gumbo
    protected Rectangle hitRegion;

    public abstract void Update(TordeNoTime gameTime);
    public abstract void Draw(TordeNoTime gameTime);
    public abstract void OnGesture(GestureType gs, int x, int y);

    public string getID() { return id; }

    /// <summary>
    /// Left and top edges count as inside, right and bottom do not; a region at x 10 with width 20
    /// accepts 10 up to but not including 30.
    /// </summary>
    public bool hitInside(float x, float y)
    {
      if (x < hitRegion.Left)
        return false;
      if (x >= hitRegion.Right)
        return false;
      if (y < hitRegion.Top)
        return false;
      if (y >= hitRegion.Bottom)
        return false;

      return true;
    }

    public void receiveGesture(GestureType type, int x, int y)
    {
      x -= hitRegion.Left;
      y -= hitRegion.Top;

      this.OnGesture(type, x, y);
    }
  }

  abstract class GMButton : GMWidget
  {
    public delegate void ButtonCallback(int x, int y);  // this is where to add additional event data
    // use OnTap += handler to register interest
    public event ButtonCallback OnTap;

    // GMWidget stuff
    public override void Update(TordeNoTime gameTime) {
    }
    public override void OnGesture(GestureType gs, int x, int y) {
      if (gs == GestureType.Tap && (OnTap != null))
      {
        OnTap.Invoke(x, y);
      }
    }
  }
}
