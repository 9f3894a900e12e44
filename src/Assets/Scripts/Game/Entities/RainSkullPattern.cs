// A rain of skulls: three columns per row, 1 where a skull falls, read row by row.
public class RainSkullPattern
{
	public int[] pattern;
}
