/*
 * Stores editable positioning values as a ScriptableObject asset: one 2D offset and four vertical
 * offsets with default values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SummonSequenceData", menuName = "DQ2/SummonSequenceData")]
public class SummonSequenceData : ScriptableObject
{
    public Vector2 companionOffset = Vector2.zero;
    [Header("Phantom Reaper Summon")]
    public float mainYOffsetTop = 6f;
    public float flameYOffset = 1.5f;
    public float circleYOffset = 1f;
    public float reaperYOffset = 1f;
}
