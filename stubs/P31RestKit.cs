// Stand-in for the Prime31 P31RestKit namespace, which the scripts import but use nothing from; a
// namespace needs a type to exist.
namespace P31RestKit
{
	public static class RestKit
	{
	}
}
