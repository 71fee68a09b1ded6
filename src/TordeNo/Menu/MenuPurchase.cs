/*
 * Shows a scrollable list of in-app products and starts a purchase when a row is tapped. Update
 * adds vertical free-drag movement to a scroll offset. renderPurchases clamps that offset using
 * the row count from the previous frame, clips drawing to the list band with a scissor rectangle
 * and draws one row per product family that has an available product. Each row's tap target is
 * named after its product ID, which Update passes to the purchase call unless a touch lies outside
 * the list band.
 */
using Android.Gms.Games;
using TordeNo.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using System;

namespace TordeNo.Menu
{
    class MenuPurchase : GenericMenu
    {
        float yOffset;
        /// <summary>
        /// The number of rows drawn last frame, used for the scroll limit. It starts at 7, the
        /// number of product families requested.
        /// </summary>
        int lastCount;
        public override void Initialize()
        {
            yOffset = 0;
            lastCount = 7;
        }

        public override void Update(Snippets.TordeNoTime gameTime)
        {
            if (TordeNo.g.backPressed)
            {
                Sound.playSfx(Sound.back);
                TordeNo.g.backPressed = false;
                TordeNo.g.menuManager.back();
            }

            base.Update(gameTime);

            foreach (GestureSample sample in GestureManager.gestureList)
            {
                if (sample.GestureType == GestureType.FreeDrag)
                {
                    // Free-drag gestures are read, and their vertical delta scrolls the list.
                    yOffset += sample.Delta.Y;
                }
            }

            string key;
            if (TordeNo.Gui.MenuGenerator.RtUpdate(out key))
            {
                if (key == "back")
                {
                    TordeNo.g.backPressed = true;
                    return;
                }

                // A tap is ignored when a gesture position lies above y 100 or below y 640, so
                // rows scrolled out of the clipped band cannot be bought.
                foreach (GestureSample sample in GestureManager.gestureList)
                {
                    if (sample.Position.Y < 100) return;
                    if (sample.Position.Y > 640) return;
                }

                // Back has already been handled above, so the key here is the product ID taken
                // from a row's tap target.
                TordeNo.g.googleTracker.trackEvent("tryPurchase", key, "");
                TordeNo.g.inAppManager.purchaseProduct(key);
                Sound.playSfx(Sound.accept);

            }
        }

        /// <summary>
        /// Draws one row for the first available product found for startText. If there is none, or
        /// either info lookup returns null, nothing is drawn and cnt is left unchanged, so later
        /// rows move up without a gap. Rows sit 98 pixels apart from y 120, shifted by the scroll
        /// offset.
        /// </summary>
        public void renderPurchase(string startText, ref int cnt)
        {
            const int space = 98;
            const int startY = 120;

            String str = g.inAppManager.getFirstAvailableOf(startText);
            if (str == null) return;

            ManualInAppInfo info = g.inAppManager.getInfoFromManualProductList(str);
            InAppInfo admInfo = g.inAppManager.getInAppByID(str);
            if (info == null || admInfo == null) return;

            int py = startY + space * (cnt++) + (int)yOffset;
            string description = info.description;
            String price = admInfo.formattedPrice;



            Rectangle src = CyraTia.fullAchievement;


            Rectangle dst = new Rectangle(g.guiWidth / 2 - src.Width / 2, py, src.Width, src.Height);
            g.guiSpriteBatch.Draw(CyraTia.tex, dst, src, Color.White);

            g.menuFont.setScale(0.7f, 0.7f);
            g.menuFont.print(g.spriteBatch, 74, py + 28, string.Format("{0}", description), PrintFlags.Scale);
            // Prices longer than seven characters are squeezed to a horizontal scale of 0.5 so
            // they fit beside the description.
            if (price.Length > 7)
            {
                g.menuFont.setScale(0.5f, 0.7f);
            }
            g.menuFont.print(g.spriteBatch, g.guiWidth - 70, py + 28, string.Format("{0}", price), PrintFlags.Scale | PrintFlags.RightAlinged);



            TordeNo.Gui.InvisibleButton.place(str, dst, false);
        }

        void renderPurchases(Snippets.TordeNoTime gameTime)
        {
            const int space = 98;
            int cnt = 0;
            {
                // The batch is restarted with a scissor test so rows are clipped to the band from
                // GUI y 100 to guiHeight - 155, converted to screen coordinates.
                g.guiSpriteBatch.End();
                int yy = 100;
                int yy2 = g.guiHeight - 155;

                Vector2 scy = TordeNo.GTools.guiToScreen(new Vector2(0, yy));
                Vector2 scy2 = TordeNo.GTools.guiToScreen(new Vector2(0, yy2));
                g.GraphicsDevice.ScissorRectangle = new Rectangle(0, (int)scy.Y, g.screenWidth, (int)(scy2.Y - scy.Y));


                RasterizerState rState = new RasterizerState
                {
                    ScissorTestEnable = true,
                    CullMode = CullMode.None
                };

                TordeNo.GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, DepthStencilState.Default, rState);

                // Computes the scroll range. If guiHeight were 800, the band would be 545 pixels
                // tall and seven rows would need 686, so maxUp is 686 - 545 + 16 = 157 and yOffset
                // stays between -157 and 0.
                int maxUp = lastCount * space - (yy2 - yy) + 16;
                if (yOffset < -maxUp)
                {
                    yOffset = -maxUp;
                }
                if (yOffset > 0)
                {
                    yOffset = 0;
                }

                renderPurchase("removeads", ref cnt);
                renderPurchase("cash50", ref cnt);
                renderPurchase("cash110", ref cnt);
                renderPurchase("cash175", ref cnt);
                renderPurchase("cash250", ref cnt);
                renderPurchase("cash500", ref cnt);
                renderPurchase("cash1000", ref cnt);


                g.guiSpriteBatch.End();
                rState.Dispose();
                TordeNo.GTools.beginGuiSpriteBatch();


                // The upper arrow appears once the list has scrolled away from the top. The lower
                // arrow appears until the bottom limit is reached.
                if (yOffset != 0)
                {
                    g.guiSpriteBatch.Draw(CyraTia.tex, new Vector2(g.guiWidth / 2 - CyraTia.swipeUp.Width / 2, 67), CyraTia.swipeUp, Color.White);
                }
                if (yOffset != -maxUp)
                {
                    g.guiSpriteBatch.Draw(CyraTia.tex, new Vector2(g.guiWidth / 2 - CyraTia.swipeUp.Width / 2, 627), CyraTia.swipeDown, Color.White);
                }

                // Saved for the next frame's limit, so a change in the available products adjusts
                // the scroll range one frame later.
                lastCount = cnt;
            }
        }
        public static void drawFreeCredits(int x, int y)
        {
        }
        public override void Draw(Snippets.TordeNoTime gt)
        {
            // The background is drawn without the default container, and the container is then
            // drawn 130 pixels shorter to leave room beneath it.
            MenuMain.drawBackground(false);
            MenuMain.drawTransparentContainer(130);
            TordeNo.Gui.MenuGenerator.RtDraw();

            CyraTia.addBackButton("back", 110, 720);
            drawFreeCredits(g.guiWidth / 2, 670);
            renderPurchases(gt);

            GTools.printRemainingAnkhs(0, g.guiHeight-120);
        }
    }
}
