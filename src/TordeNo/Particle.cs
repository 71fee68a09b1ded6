using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


using Snippets;

#if NETFX_CORE
using errState = System.Int32;
#else
using errState = Snippets.kErrorState;
#endif

namespace TordeNo
{
	public class Particle
	{
		//---------------------------------------------
		// ** Fields
		//---------------------------------------------
		public bool used = false;
		public ParticleType type;
		public float scale = 1;
		public float alpha = 1;
		public Rectangle srcRect;
		public Color color = Color.White;
		public Vector3 position;
		Vector3 lastRight;
		public float scaleDelta, inverseAlphaDisappearTime;
		public float speedX, speedY;
		public float timeLived;
		public bool affectGravity = false;
		public Snippets.QuadBatchAlpha batch;
		float viewBias;

		public void initialize(Snippets.MultiQuadBatchAlpha mqba, Texture2D tex)
		{
			batch = mqba.getBatch(tex);
			iTexWidth = 1.0f / tex.Width;
			iTexHeight = 1.0f / tex.Height;
			timeLived = 0;
			used = true;
		}

		public void setDisappearTime(float time)
		{
			inverseAlphaDisappearTime = 1 / time;
		}

		public void setViewBias(float val)
		{
			viewBias = val;
		}

		public void update(TordeNoTime kgt)
		{
			timeLived += kgt.secondsThisFrame;
			alpha -= inverseAlphaDisappearTime * kgt.secondsThisFrame;
			if (alpha < 0 || scale <= 0)
			{
				alpha = 0;
				used = false;
				return;
			}
			scale += scaleDelta * kgt.secondsThisFrame;
			position += lastRight * speedX * kgt.secondsThisFrame;
			position.Y += speedY * kgt.secondsThisFrame;

			if (affectGravity)
			{
				speedY -= 9.8f * kgt.secondsThisFrame;
				if (position.Y < 0)
					position.Y = 0;
			}
		}
		float iTexWidth, iTexHeight;

		public void draw(TordeNoTime kgt)
		{
			doDraw(kgt, srcRect);
		}

		protected void doDraw(TordeNoTime kgt, Rectangle texUV)
		{
			Vector3 pos = position;
			Vector3 dirToCamera = g.gameCamera.currentPos - pos;

			dirToCamera.Normalize();
			pos = pos + viewBias * dirToCamera; // the viewBias

			Vector3 camRight = g.invertedCameraMatrix.Right;
			Vector3 camUp = g.invertedCameraMatrix.Up;
			Vector3 right = camRight * scale * texUV.Width / 512;
			Vector3 up = camUp * scale * texUV.Height / 512;

			Color c = color;
			c.A = (byte)(alpha * 255);

			Vector2 ur = new Vector2((texUV.X + texUV.Width) * iTexWidth, (texUV.Y + texUV.Height) * iTexHeight);
			Vector2 ul = new Vector2((texUV.X) * iTexWidth, (texUV.Y + texUV.Height) * iTexHeight);
			Vector2 bl = new Vector2((texUV.X) * iTexWidth, (texUV.Y) * iTexHeight);
			Vector2 br = new Vector2((texUV.X + texUV.Width) * iTexWidth, (texUV.Y) * iTexHeight);

			batch.addVertex(pos - right * 0.5f - up * 0.5f, ur, c);
			batch.addVertex(pos + right * 0.5f - up * 0.5f, ul, c);
			batch.addVertex(pos + right * 0.5f + up * 0.5f, bl, c);
			batch.addVertex(pos - right * 0.5f + up * 0.5f, br, c);

			lastRight = right;
		}

		protected void doDrawOverFloor(TordeNoTime kgt, Rectangle texUV)
		{
			Vector3 pos = position + new Vector3(0, 0.01f, 0);
			Vector3 right = new Vector3(1, 0, 0) * scale * texUV.Width / 512;
			Vector3 up = new Vector3(0, 0, 1) * scale * texUV.Height / 512;

			Color c = color;
			c.A = (byte)(alpha * 255);

			Vector2 ur = new Vector2((texUV.X + texUV.Width) * iTexWidth, (texUV.Y + texUV.Height) * iTexHeight);
			Vector2 ul = new Vector2((texUV.X) * iTexWidth, (texUV.Y + texUV.Height) * iTexHeight);
			Vector2 bl = new Vector2((texUV.X) * iTexWidth, (texUV.Y) * iTexHeight);
			Vector2 br = new Vector2((texUV.X + texUV.Width) * iTexWidth, (texUV.Y) * iTexHeight);

			batch.addVertex(pos - right * 0.5f - up * 0.5f, ur, c);
			batch.addVertex(pos + right * 0.5f - up * 0.5f, ul, c);
			batch.addVertex(pos + right * 0.5f + up * 0.5f, bl, c);
			batch.addVertex(pos - right * 0.5f + up * 0.5f, br, c);

			lastRight = right;
		}


	}

}
