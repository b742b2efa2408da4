public static class ServerProgram
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
