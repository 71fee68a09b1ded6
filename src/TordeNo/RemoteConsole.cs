/*
 * Holds seven debug switches, all false by default, for turning off enemies, walls, terrain,
 * updates, shadows, objects and the frustum check. The constructor does not store its address and
 * port arguments.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Net.Sockets;
using Snippets;

namespace TordeNo
{
	public class RemoteConsole
	{
		public bool disableEnemies = false;
		public bool disableWalls = false;
		public bool disableTerrain = false;
		public bool disableUpdate = false;
		public bool disableShadows = false;
		public bool disableObjects = false;
		public bool disableFrustumCheck = false;
		public RemoteConsole( string ip, int _port )
		{

		}
	};
}
