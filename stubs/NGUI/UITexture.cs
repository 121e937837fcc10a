// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UITexture, a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
}
