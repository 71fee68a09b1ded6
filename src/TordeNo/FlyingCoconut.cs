using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;

namespace TordeNo
{
	public class FlyingCoconut
	{
		public Vector2 pos;
		public Rectangle target;
		public float size;
		
		// internal
		public float timeLeft;
		public Vector2 speed;
		public float sizeDelta;

		/// <summary>
		/// timeToFly must be greater than zero. Position and size move linearly so both reach the
		/// target together.
		/// </summary>
		public void calculateParameters(float timeToFly)
		{
			timeLeft = timeToFly;
			speed = (new Vector2(target.X, target.Y) - pos) / timeToFly;
			sizeDelta = (target.Width - size) / timeToFly;
		}

		public bool update(TordeNoTime kgt)
		{
			// no need to update anymore, return false
			timeLeft -= kgt.secondsThisFrame;
			// The coconut is removed once time runs out, without snapping it exactly onto the
			// target.
			if (timeLeft <= 0)
				return false;

			// update raw values
			pos += speed * kgt.secondsThisFrame;
			size += sizeDelta * kgt.secondsThisFrame;

			return true;
		}
	}

	public static class FlyingCoconutManager
	{
		private static List<FlyingCoconut> coconutList;

		public static void initialize()
		{
			coconutList = new List<FlyingCoconut>();
		}

		public static void addCoconut(GameObject obj)
		{
			// get x/y from the input game object
			Vector3 v3pos = g.game3dViewport.Project(obj.position.getVector3(),
					g.cameraProjectionMatrix,
					g.cameraViewMatrix,
					Matrix.Identity);
			Vector2 pos = GTools.screenToGui(new Vector2(v3pos.X, v3pos.Y));

			// create a new flying coconut
			FlyingCoconut fc = new FlyingCoconut();
			// Shifts the icon up and left by 16 so it starts roughly centred on the projected
			// point.
			fc.pos = pos - new Vector2(16, 16);
			fc.target = ScoreboardRender.getCoconutScorePosition();
			fc.size = 24f;
			fc.calculateParameters(0.4f);

			// store in the list
			coconutList.Add(fc);
		}

		public static void update(TordeNoTime kgt)
		{
			// iterating in reverse order since we can remove items inside
			for (int i = coconutList.Count(); --i >= 0; )
			{
				if (coconutList[i].update(kgt) == false)
					coconutList.RemoveAt(i);
			}
		}

		public static void draw()
		{
			foreach (var fc in coconutList)
			{
				// Source Samplig
				// Override the normal one with a massive yellow coconut
				Rectangle ss = IngameGfx.yellowCoconut;

				// destination
				int bkCoSize = (int)fc.size;
				float x = fc.pos.X;
				float y = fc.pos.Y;
				Rectangle dest = new Rectangle((int)x, (int)y, bkCoSize, bkCoSize);

				// backcoconut
				g.guiSpriteBatch.Draw(IngameGfx.tex, dest, ss, Color.White);
			}
		}
	}
}
