// Stand-in for the EZ GUI progress bar: holds the filled share (0 to 1) callers set.
public class UIProgressBar : AutoSpriteControlBase
{
	float barValue;

	public float Value
	{
		get { return barValue; }
		set { barValue = value; }
	}
}
