// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIScrollBar, the bar showing a scroll view's position.
public class UIScrollBar : UIProgressBar
{
}
