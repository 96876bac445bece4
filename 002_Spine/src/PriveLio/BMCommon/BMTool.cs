/*
 * Exposes the global BMCommon.BMTool under the PriveLio.BMCommon namespace, adding no members.
 */
namespace PriveLio.BMCommon
{
	public class BMTool : global::BMCommon.BMTool
	{
	}
}
