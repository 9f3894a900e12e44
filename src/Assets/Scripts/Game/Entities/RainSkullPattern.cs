// three columns per row, 1 where a skull falls
public class RainSkullPattern
{
	public int[] pattern;
}
