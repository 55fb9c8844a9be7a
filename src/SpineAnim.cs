/*
 * Wraps a GameObject carrying a Spine SkeletonAnimation and remembers its starting animation and x
 * scale so Reset can return it to that state. Other methods switch the animation, change the
 * parent and sorting order, and show or hide skeleton slots by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpineAnim
{
    public string Name { get{ return mName; } }
    public GameObject GameObj { get { return mGameObject; } }

    GameObject mGameObject;
    SkeletonAnimation mSkeletonAnimation;
    string mName;
    string mDefaultAnimation;
    float mOriginalScale = 1.0f;
    
    /// <summary>
    /// obj must carry a SkeletonAnimation; its current AnimationName and the x component of
    /// localScale become the values Reset restores.
    /// </summary>
    public SpineAnim(GameObject obj)
    {
        mGameObject = obj;
        mSkeletonAnimation = obj.GetComponent<SkeletonAnimation>();
        mName = obj.name;
        mDefaultAnimation = mSkeletonAnimation.AnimationName;
        mOriginalScale = obj.transform.localScale.x;
    }
    
    public void ParentToObject(Transform parent)
    {
        mGameObject.transform.parent = parent;
    }

    public void PlayAnimation(string name)
    {
        mSkeletonAnimation.AnimationName = name;
    }

    public void Reset()
    {
        mSkeletonAnimation.AnimationName = mDefaultAnimation;
        // Applies the x scale to all three axes, so a non-uniform starting scale comes back
        // uniform.
        mGameObject.transform.localScale = new Vector3(mOriginalScale, mOriginalScale, mOriginalScale);
    }

    public void SetDepth(int depth)
    {
        Renderer rend = mGameObject.GetComponent<Renderer>();
        rend.sortingOrder = depth;
    }

    /// <summary>
    /// Each slot's ToString() text is checked against the list; listed slots become visible with
    /// alpha 1 and all others are hidden with alpha 0, so an empty list hides every slot.
    /// </summary>
    public void EnableSlots(System.Collections.Generic.List<string> slotNames)
    {
        for (int index = 0; index < mSkeletonAnimation.Skeleton.Slots.Count; index++)
        {
            Spine.Slot slot = mSkeletonAnimation.Skeleton.Slots.Items[index];
            string name = mSkeletonAnimation.Skeleton.Slots.Items[index].ToString();
            if (slotNames.Contains(name))
            {
                mSkeletonAnimation.Skeleton.Slots.Items[index].visible = true;
                mSkeletonAnimation.Skeleton.Slots.Items[index].a = 1.0f;
            }
            else
            {
                mSkeletonAnimation.Skeleton.Slots.Items[index].visible = false;
                mSkeletonAnimation.Skeleton.Slots.Items[index].a = 0.0f;
            }
         }
    }
}
