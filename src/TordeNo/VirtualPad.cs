/*
 * A floating on-screen stick. The first touch of a hold sets the centre, later touches move the
 * knob, and getAxis reports the horizontal deflection scaled to -1..1. Dragging past the limit
 * pulls the centre along, so reversing direction takes effect at once. PlayerControl feeds it
 * touches with setTap and releases it with noTap.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Snippets;
using Microsoft.Xna.Framework.Storage;

namespace TordeNo
{
    class VirtualPad
    {
        Vector2 firstTapPosition;
        Vector2 baseTapPosition;
        Vector2 currentTapPosition;
        bool holding;

        /// <summary>
        /// The game-clock millisecond of the last setTap or noTap, compared by
        /// informationIsUpToDate.
        /// </summary>
        int lastInfoTimestamp;

        const float maxDeltaX = 80;
        
        Vector2 axisPosition; // from 0,0 to 1,1, all floats


        public void setTap(TordeNoTime kgt, Vector2 pos)
        {
            if (!holding)
            {
                // A new hold anchors both the centre and the knob at the touch.
                firstTapPosition = pos;
                baseTapPosition = pos;
                currentTapPosition = pos;
                holding = true;
            }
            else
            {
                currentTapPosition = pos;
            }

            lastInfoTimestamp = kgt.totalMilis;
            
        }


        public bool informationIsUpToDate(TordeNoTime kgt)
        {
            if (kgt.totalMilis == lastInfoTimestamp)
            {
                return true;
            }

            return false;
        }

        public void noTap(TordeNoTime kgt)
        {
            holding = false;
            lastInfoTimestamp = kgt.totalMilis;
        }

        void calculateAxisPosition()
        {
            float deltaPerAplicarEnBasePoint = 0;

            float usedMaxDeltaX = maxDeltaX;

            if (!holding)
            {
                axisPosition = Vector2.Zero;
                return;
            }

            // Sensitivity 1 narrows the range to 64 and sensitivity 2 to 48, so a shorter drag
            // gives full deflection.
            if (g.cfg.sensitivity == 1)
                usedMaxDeltaX -= 16;

            if (g.cfg.sensitivity == 2)
                usedMaxDeltaX -= 32;

            float deltaX = currentTapPosition.X - baseTapPosition.X;



            // Any excess beyond the range moves the centre. With range 80, centre 100 and touch
            // 220, deltaX 120 is clamped to 80, the axis is 1 and the centre moves to 140.
            if (deltaX > usedMaxDeltaX)
            {
                deltaPerAplicarEnBasePoint = deltaX - usedMaxDeltaX;
                deltaX = usedMaxDeltaX;
            }

            if (deltaX < -usedMaxDeltaX)
            {
                deltaPerAplicarEnBasePoint = deltaX + usedMaxDeltaX;
                deltaX = -usedMaxDeltaX;
            }

            // Y is always 0; only horizontal movement is measured.
            axisPosition = new Vector2(deltaX / usedMaxDeltaX, 0);

            baseTapPosition.X += deltaPerAplicarEnBasePoint;
            

        }

        public Vector2 getAxis()
        {
            calculateAxisPosition();

            return axisPosition;
        }

        public Vector2 getPadCenter()
        {
            return baseTapPosition;
        }
    }
}
