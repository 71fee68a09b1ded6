/*
 * Named effects are held in one static list and found by exact name with a linear search;
 * addEffect does not check for duplicates, so lookup returns the first match added, or null.
 */
using System.Collections.Generic;
using Snippets;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo
{
	class SBEffect
	{
		public string name;
		public Effect effect;
	}
	
	static class SBEffectManager	// need new class because having a static initialize() is rather shitty
	{
		static List<SBEffect> effectList = new List<SBEffect>();
		
		public static SBEffect getEffectByName(string name)
		{
			foreach(SBEffect x in effectList)
			{
				if(x.name == name)
					return x;
			}
			return null;
		}
		
		public static void addEffect(SBEffect effect)
		{
			effectList.Add(effect);
		}
		
		public static void clear()
		{
			effectList.Clear();
		}
	}
}
