// The start: does the engine's part for the game (filled in by the start issue).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
