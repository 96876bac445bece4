namespace Common
{
	public class Debug
	{
	}
}
