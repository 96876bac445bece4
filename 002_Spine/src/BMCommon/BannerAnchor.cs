/*
 * Holds one static flag, BannerActive, shared program-wide and false until set.
 */
namespace BMCommon
{
	public class BannerAnchor
	{
		public static bool BannerActive;
	}
}
