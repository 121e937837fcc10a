// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UISliderColors, which tints a slider by its value.
using UnityEngine;

public class UISliderColors : MonoBehaviour
{
}
