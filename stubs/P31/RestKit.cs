// Stand-in for Prime31's P31.RestKit namespace, which the code only names in a `using`.
namespace P31.RestKit
{
	static class Namespace
	{
	}
}
