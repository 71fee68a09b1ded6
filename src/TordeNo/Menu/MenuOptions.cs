/*
 * Shows the options screen. Each tap cycles or toggles a setting in g.cfg, and the next Draw
 * relabels the button from the new value. Sound and music each cycle through four levels and
 * control toggles between tap and swipe. The Facebook logout button appears only while
 * authenticated, and the layout is tightened then to make room for it.
 */
using Snippets;

namespace TordeNo.Menu
{
    class MenuOptions : GenericMenu
    {
        public override void Initialize()
        {
        }
        public override void Update(Snippets.TordeNoTime gameTime)
        {
            if (g.backPressed)
            {
                g.backPressed = false;
                g.menuManager.back();
                Sound.playSfx(Sound.back);
            }

            string key;
            if (TordeNo.Gui.MenuGenerator.RtUpdate(out key))
            {
                switch (key)
				{
                    case "back":
                            g.backPressed = true;
                        break;
                        
                    case "sfx":
                        // Cycles 0, 1, 2, 3 and back to 0. renderOptions labels these values as
                        // off, 33%, 66% and 100%.
                        g.cfg.soundSetting = (g.cfg.soundSetting + 1) % 4;
                        Sound.playSfx(Sound.accept);
						break;
                        
                    case "music":
                        g.cfg.musicSetting = (g.cfg.musicSetting + 1) % 4;
						// Called right after the setting changes, so the song volume follows the
						// new value at once.
						Music.changeSongVolume (false);
                        Sound.playSfx(Sound.accept);
                        break;
                        
                    case "logoutFacebook":
                        Sound.playSfx(Sound.accept);
                        g.facebook.logout();
                        break;
                        
                    case "credits":
                        Sound.playSfx(Sound.accept);
                        g.menuManager.addMenu(new MenuCredits());
                        break;
                        
                    case "control":
                        Sound.playSfx(Sound.accept);
                        // Swipe becomes Tap, and any other value becomes Swipe.
                        g.cfg.controlMethod = (ControlMethod.Swipe==g.cfg.controlMethod)?ControlMethod.Tap:ControlMethod.Swipe;
                        break;
                   	              
                }
                
            }
            base.Update(gameTime);
        }
        
        void renderOptions(Snippets.TordeNoTime gameTime)
        {
            int bd = 120;
            int sy = 150;
            string str;

			bool isLogedFacebook = g.facebook.isAuthenticated();
			int cx = TordeNo.g.guiWidth / 2;
			// The extra logout row needs room, so rows start 40 pixels higher and 10 pixels closer
			// together. This gives y 110, 220, 330, 440 and 550 instead of 150, 270, 390 and 510.
			if (isLogedFacebook)
			{
				sy -= 40;
				bd -= 10;
			}

			switch (TordeNo.g.cfg.soundSetting)
			{
                case 0: str = "SFX OFF"; break;
                case 1: str = "SFX 33%"; break;
                case 2: str = "SFX 66%"; break;
                // The default label covers 3 and any out-of-range value.
                default: str = "SFX 100%"; break;
			}
			TordeNo.Gui.OptionButton.drawButton("sfx", str, cx, sy + 0);

            switch (TordeNo.g.cfg.musicSetting)
			{
				case 0: str = "MUSIC OFF"; break;
				case 1: str = "MUSIC 33%"; break;
				case 2: str = "MUSIC 66%"; break;
				default: str = "MUSIC 100%"; break;
			}
            TordeNo.Gui.OptionButton.drawExpandedButton("music", str, cx, sy+bd, 360);
            
            
			TordeNo.Gui.OptionButton.drawButton("credits", "CREDITS", cx, sy + bd * 2);
            switch (TordeNo.g.cfg.controlMethod)
            {
                case ControlMethod.Tap: str = "CONTROL:TAP"; break;
                default: str =  "CONTROL:SWIPE"; break; 
            }
            TordeNo.Gui.OptionButton.drawExpandedButton("control", str, cx, sy + bd * 3, 410);
              
			if (isLogedFacebook)
			{
				TordeNo.Gui.OptionButton.drawExpandedButton("logoutFacebook", "LOGOUT FACEBOOK", cx, sy + bd * 4, 410);
			}
            
            CyraTia.addBackButton("back", 110, 720);
        }
        
        public override void Draw(Snippets.TordeNoTime gt)
        {
            MenuMain.drawBackground();
            TordeNo.Gui.MenuGenerator.RtDraw();

            renderOptions(gt);
        }
    }
}
