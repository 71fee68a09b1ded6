/*
 * Concrete banner manager over AdvertManager3Base that keeps its own reference to the
 * configuration and adds a canChangeProvider flag, true by default, with a setter and a getter.
 */
using Microsoft.Xna.Framework;
using Cocos2D;

namespace Snippets
{
  class AdvertManager3 : AdvertManager3Base
  {
    private AdvertManagerConfiguration cfg;

    private bool canChangeProvider = true;
    public void setCanChangeProvider(bool canChange)
    {
      canChangeProvider = canChange;
    }
    public bool getCanChangeProvider()
    {
      return canChangeProvider;
    }

    public AdvertManager3(ref AdvertManagerConfiguration _cfg)
      : base(_cfg)
    {
      cfg = _cfg;
    }

    public void cleanup()
    {
    }
  }
}
