/*
 * Steps a character through the frames of one sequence of an Animation2D and reports which sprite
 * the current frame shows. A caller picks a sequence with setSeq, calls avancaSeq with the elapsed
 * microseconds each tick, then reads getAnimationFlags, endSeq or getMacroSprite, which reflect
 * only the latest avancaSeq call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;


namespace Snippets
{
    class AnimatedCharacter
    {
        public Animation2D animation;
        public int nSeq;
        public int offseq;
        public int accTime;
        public int lastFrameFlag;
        bool endSeqThisFrame;


        public AnimatedCharacter()
        {
        }


        public int getAnimationFlags()
        {
            return lastFrameFlag;
        }


        public void setAnimation(Animation2D anim)
        {
            // Keeps nSeq and offseq as they are, so they must already be valid for the new
            // animation.
            animation = anim;
        }


        public bool setAnimation(string filename)
        {
            animation = new Animation2D();
            bool success = animation.loadSpriteData(filename);
            // The sequence is reset to 0 even when loading fails.
            setSeq(0);
            return success;
        }


        public void setSeq(int _nSeq)
        {
            nSeq = _nSeq;
            offseq = 0;
            accTime = 0;
        }


        public bool endSeq()
        {
            return endSeqThisFrame;
        }


        /// <summary>
        /// Moves to the next frame once the accumulated time exceeds the frame's timeToNext,
        /// dropping the overshoot. With timeToNext 100000 and steps of 40000, the frame changes on
        /// the third call (120000). After the last frame it wraps to frame 0, raises endSeq and
        /// returns false.
        /// </summary>
        public bool avancaSeq(int microseconds)
        {
            if (animation == null)
            {
                return false;
            }


            Sequence tempSeq = animation.seqList[nSeq];
            lastFrameFlag = 0;
            endSeqThisFrame = false;


            // A fresh sequence, after setSeq or a wrap, reports its first frame's flags once.
            if (offseq == 0 && accTime == 0)
            {
                lastFrameFlag = tempSeq.frame[offseq].flags;
            }


            accTime += microseconds;


            if (accTime > tempSeq.frame[offseq].timeToNext)
            {
                accTime = 0;


                offseq++;
                if (offseq >= tempSeq.frame.Count())
                {
                    offseq = 0;
                    endSeqThisFrame = true;
                    return false;
                }


                lastFrameFlag = tempSeq.frame[offseq].flags;
            }


            return true;
        }


        public MacroSprite getMacroSprite()
        {
            Sequence s = animation.seqList[nSeq];
            return animation.spriteList[s.frame[offseq].nSprite];
        }


        public int getMacroSpriteIndex()
        {
            Sequence tempSeq = animation.seqList[nSeq];
            return tempSeq.frame[offseq].nSprite;
        }
    }
}
