using System;
using System.Linq;
using Microsoft.Xna.Framework;

using System.Collections.Generic;

namespace Snippets
{
	/// <summary>
	/// Represents a model/animation mapping (one of the animation list)
	/// </summary>
	public class AnimNameToInt
	{
		public string animationName;
		public int animationID;
		public bool isLooped;
	}

	public static class DorrarenAnimationNameMapping
	{
		/// <summary>
		/// The position in the list equals the animation ID, because insertMapping only accepts IDs
		/// in order starting from 0.
		/// </summary>
		static List<AnimNameToInt> mappingList;

		// Check that inserted mappings are consecutive
		static int lastIdInserted;

		/// <summary>
		/// Initializes and clears the model/animation mapping
		/// </summary>
		public static void initialize()
		{
			mappingList = new List<AnimNameToInt>();
			lastIdInserted = -1;
		}

		/// <summary>
		/// Adds a model/animation couple
		/// </summary>
		/// <param name="name">The name of the animation exported from Autodesk Maya</param>
		/// <param name="id">The numerable identifier to be assigned to that animation</param>
		/// <param name="loop">If true, the animation will be looping</param>
		public static void insertMapping(string name, int id, bool loop = false)
		{
			// IDs must come as 0, 1, 2 and so on; any gap or repeat throws, so list index and ID
			// always match.
			if (id != lastIdInserted + 1)
			{
				throw new Exception("Error: name mappings must be consecutive");
			}

			AnimNameToInt ant = new AnimNameToInt();
			ant.animationName = name;
			ant.animationID = id;
			ant.isLooped = loop;
			mappingList.Add(ant);

			lastIdInserted = id;
		}

		/// <summary>
		/// Returns the number of stored animations
		/// </summary>
		public static int getNumAnimations()
		{
			return mappingList.Count;
		}

		public static AnimNameToInt getMappingFromName(string name)
		{
			// This is a linear search and returns the first match, or null when the name is
			// absent.
			for (int i = 0; i < mappingList.Count; ++i)
			{
				if (mappingList[i].animationName == name)
					return mappingList[i];
			}
			return null;
		}
		
	}
}
