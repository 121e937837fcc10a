// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UISlider, a bar whose value the player drags.
public class UISlider : UIProgressBar
{
}
