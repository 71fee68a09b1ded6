/*
 * Concrete interstitial manager with nothing of its own; it passes the configuration to
 * IntAdManagerBase.
 */
using Microsoft.Xna.Framework;
using Cocos2D;

namespace Snippets
{
	class IntAdManager : IntAdManagerBase
	{
		public IntAdManager(ref AdvertManagerConfiguration _cfg) : base(_cfg)
		{
		}
	}
}
