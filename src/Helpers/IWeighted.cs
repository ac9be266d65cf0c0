/*
 * Declares an interface for objects that carry a settable integer weight.
 */
namespace Helpers
{
	public interface IWeighted
	{
		int Weight { get; set; }
	}
}
