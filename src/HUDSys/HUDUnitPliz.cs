/*
 * Plays a looping sprite animation built from a list of sprite names, and stops and hides it when
 * the list is null or empty. The unit object starts inactive, and the animation object is
 * activated only when the list has frames.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HUDSys
{
    class HUDUnitPliz : HUDUnit
    {
        UISpriteAnimation mSpriteAnimation;
        public HUDUnitPliz(HUDUnitScheme scheme):
            base(eHUDUnit.Pliz ,scheme) 
        {
            mHUDUnitObj.SetActive(false);
            mSpriteAnimation = mHUDUnitObj.GetComponent<UISpriteAnimation>();
        }
        public override bool SetSprites(List<string> spritesName)
        {
            if(mSpriteAnimation==null)
            {
                return false;
            }
            // A null list stops and hides the animation and returns true.
            if(spritesName==null)
            {
                mSpriteAnimation.Pause();
                mSpriteAnimation.gameObject.SetActive(false);
                return true;
            }
            // An empty list also stops and hides the animation, but returns false.
            if(spritesName.Count==0)
            {
                mSpriteAnimation.Pause();
                mSpriteAnimation.gameObject.SetActive(false);
                return false;
            }
            mSpriteAnimation.gameObject.SetActive(true);
            mSpriteAnimation.SetSprites(spritesName);
            // The frame rate equals the frame count, so one pass through the frames lasts one
            // second, e.g. four sprites play at 4 frames per second.
            mSpriteAnimation.framesPerSecond = spritesName.Count;
            //循环
            mSpriteAnimation.loop = 1;
            mSpriteAnimation.Play();
            return true;
        }
    }
}
