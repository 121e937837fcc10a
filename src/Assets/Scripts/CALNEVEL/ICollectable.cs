/*
 * Lets a collectable report its type, background animation, icon atlas and icon name.
 */
using UnityEngine;

namespace CALNEVEL
{
    public interface ICollectable
    {
        CollectableType GetCollectableType();
        UIAnimationType GetBgAnimation();
        UIAtlas GetIconAtlas();
        string GetIconName();
    }
}
