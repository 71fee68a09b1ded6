/*
 * Runs startup loading in two stages through one static instance. The first stage runs at once and
 * builds three bitmap fonts and small drawing helpers; the menu font gets a callback that draws
 * one special glyph. The second stage is an iterator that loads menus, audio, textures and models,
 * yielding true after each chunk so a caller can spread the work over frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TordeNo;

namespace TordeNo
{
	class ThreadLoading
	{
		static ThreadLoading thisObj = new ThreadLoading();
		
		
		public static void firstLoadObject()
		{
			thisObj.firstLoadObj();
		}
		public static IEnumerable<bool> secondLoadObject()
		{
			// secondLoadObj is an iterator, so its body does not run here; exceptions thrown while
			// it is enumerated surface outside this try.
			try {
			return thisObj.secondLoadObj();
			} catch(Exception e) {
				Tools.forceExit(e.Message, null);
				return null;
			}
		}
		
		
		//// FIRST LOAD
		
		private int nonPrintableCharacterCallback(SpriteBatch batch, int x, int y, Vector2 scale, char ch)
		{
			// The 0x2302 glyph is drawn from the CyraTia texture; with a null batch it only
			// measures by returning the source width, and any other character returns 0.
			if(ch == Convert.ToChar(0x2302))
			{
				Rectangle source = CyraTia.ankh;
				if(batch == null)
					return source.Width;
				Rectangle dest = new Rectangle(x, y, (int)(source.Width*scale.X), (int)(source.Height*scale.Y));
				batch.Draw(CyraTia.tex, dest, source, Color.White);
				return source.Width;
			}
			
			return 0;
		}
		
		public void firstLoadObj()
		{
			// Load basic fonts and small graphics
			g.ingameFont = new KFont2(4);		// 4 -> 36 chars
			g.ingameFont.loadDorrarenFont(g.Content, "fonts/adiFont1", 36, 32, 16);
			g.ingameFont.interletterSpace = 0;
			g.ingameFont.setScale(2f, 2f);
			
			g.menuFont = new KFont2(4);		// 4 -> 36 chars
			g.menuFont.loadDorrarenFont(g.Content, "fonts/adiFont2", 64, 64, 16);
			g.menuFont.interletterSpace = -3;
			g.menuFont.spaceWidth = 20;
			g.menuFont.setBaseScale(new Vector2(1f, 1f));
			g.menuFont.setScale(2f, 2f);
			g.menuFont.setNonPrintableCharacterCallback(nonPrintableCharacterCallback);
			
			g.miniFont = new KFont2(4);		// 4 -> 36 chars
			g.miniFont.loadDorrarenFont(g.Content, "fonts/font1", 10, 10, 16);
			g.miniFont.interletterSpace = 2;
			g.miniFont.setScale(2f, 2f);
			
			RectangleDrawer.createTexture(g.GraphicsDevice);
			LineDrawer3D.initialize(g.GraphicsDevice);
		}
		
		//// SECOND LOAD
		
		// This routine produces a new alpha effect when loading an .k3d model:
		private Effect alphaTestEffectCallback(DorrarenMesh mesh, DorrarenMaterial material)
		{
			// A material without a content file name gets null, meaning no effect; otherwise its
			// texture is loaded through the content manager.
			String texname = material.contentFileName;
			if(texname == null)
				return null;
			return new AlphaTestEffect(g.GraphicsDevice) {
					Texture = g.Content.Load<Texture2D>(texname),
					DiffuseColor = Color.White.ToVector3()
				};
		}
		
		// For iterated loading, convert to IEnumerable<bool>
		public static IEnumerable<bool> loadCustomModels()
		{
			initializeAnimations();
			DorrarenModel.load(ref g.model.cubs, "models/cub_chamfer/all.k3d", null, true);
			// Each yield ends one step after a single model, so each caller step loads one model;
			// the last load ends the sequence without a yield.
			yield return true;
			
			(DorrarenModel.load(ref g.model.cow, "models/chars/cow.k3d")).setInvertedMeshRender();
			yield return true;
			DorrarenModel.load(ref g.model.pig, "models/chars/pig.k3d");
			yield return true;
			DorrarenModel.load(ref g.model.cat, "models/chars/cat.k3d");
			yield return true;
			DorrarenModel.load(ref g.model.rooster, "models/chars/rooster.k3d");
			yield return true;
			DorrarenModel.load(ref g.model.dragon, "models/chars/dragon.k3d");
			yield return true;
			DorrarenModel.load(ref g.model.orc, "models/chars/orc.k3d");
			yield return true;
			DorrarenModel.load(ref g.model.werewolf, "models/chars/werewolf.k3d");
			yield return true;
			DorrarenModel.load(ref g.model.zombie, "models/chars/zombie.k3d");
			yield return true;
			DorrarenModel.load(ref g.model.ghost, "models/chars/ghost.k3d");
			yield return true;
			DorrarenModel.load(ref g.model.saloonDoor, "models/doors/saloonDoor.k3d");
		}
		
		
		
		private static void initializeAnimations()
		{
			// The mapping table is reinitialized, then each animation name is tied to an Anim
			// value, with "Run" going to Anim.Walk; the flag is true for Wait, Run and Victory.
			DorrarenAnimationNameMapping.initialize();
			DorrarenAnimationNameMapping.insertMapping("Wait", (int)Anim.Wait, true);
			DorrarenAnimationNameMapping.insertMapping("Run", (int)Anim.Walk, true);
			DorrarenAnimationNameMapping.insertMapping("Die", (int)Anim.Die, false);
			DorrarenAnimationNameMapping.insertMapping("Victory", (int)Anim.Victory, true);
			DorrarenAnimationNameMapping.insertMapping("Open", (int)Anim.OpenDoor, false);
			DorrarenAnimationNameMapping.insertMapping("Close", (int)Anim.CloseDoor, false);
			DorrarenAnimationNameMapping.insertMapping("Attack", (int)Anim.Attack, false);
			DorrarenAnimationNameMapping.insertMapping("Panic", (int)Anim.Panic, false);
		}

		
		
		
		private void loadFloorCeilTextures()
		{
			int NUM_FLOORCEIL = 7;
			g.tex.floorTexture = new Texture2D[NUM_FLOORCEIL];
			for(int x=0; x<NUM_FLOORCEIL; ++x)
			{
				// Names are zero-padded to three digits, so index 5 loads tex/floorCeil/005.
				string xname = String.Format("tex/floorCeil/{0:000}", x);
				g.tex.floorTexture[x] = Tools.safeLoadTexture2D(xname);
			}
		}
		private void loadWallTextures()
		{
			int NUM_WALLS = 5;
			g.tex.wallTexture = new Texture2D[NUM_WALLS];
			for(int x=0; x<NUM_WALLS; ++x)
			{
				// Wall names use two digits, so index 3 loads tex/wall/03.
				string xname = String.Format("tex/wall/{0:00}", x);
				g.tex.wallTexture[x] = Tools.safeLoadTexture2D(xname);
			}
		}
		
		private void blackTextureToTransparent(ref Texture2D tex)
		{
			Color[] ls = new Color [tex.Width * tex.Height];
			tex.GetData<Color>(ls);
			for(int i=0; i<ls.Count(); ++i)
			{
				// Alpha becomes the largest of R, G and B, so black becomes fully transparent and
				// a pixel (200,50,0) gets alpha 200; the color channels are kept as stored.
				int ca = ls[i].R;
				ca = Math.Max(ls[i].G, ca);
				ca = Math.Max(ls[i].B, ca);
				ls[i] = new Color(ls[i].R, ls[i].G, ls[i].B, ca);
			}
			tex.SetData<Color>(ls);
		}
		
		private IEnumerable<bool> secondLoadObj()	// itered method
		{
			// First of all: menuGfx
			MenuGfx.initialize();
			yield return true;
			
			Music.loadSong(-1);
			yield return true;
			
			Sound.loadSounds();
			yield return true;
			
			IngameGfx.initialize();
			CyraTia.initialize();
			yield return true;

			ParticleRects.initialize();
			IngameGfx.initialize();
			
			g.ui.gifTizLogo = Tools.safeLoadTexture2D("img/ui/giftiz/giftiz_logo");
			g.ui.gifTizLogoBadge = Tools.safeLoadTexture2D("img/ui/giftiz/giftiz_logo_badge");
			g.ui.gifTizLogoWarning = Tools.safeLoadTexture2D("img/ui/giftiz/giftiz_logo_warning");
			yield return true;
			
			loadFloorCeilTextures();
			yield return true;
			loadWallTextures();
			yield return true;
			// Each step of the inner model coroutine becomes one yielded step here, so model loads
			// are spread over frames like the rest.
			var modelLoading = new Coroutine<bool>(loadCustomModels());
			while(modelLoading.executeStep())
				yield return true;
			
			// Load special models that are not in SBManager
			g.model.halfCube = Tools.safeLoadModel("models/1x1x05cube");
			g.model.floor = Tools.safeLoadModel("models/terra0");
			g.model.moneda = Tools.safeLoadModel("models/moneda");
			// Trophies are initialized when the caller resumes after this last yield; the iterator
			// then ends.
			yield return true;
			
			// Load Trophies
			TrophyManager.initialize();
		}
	}
}
