/*
 * Selects which color channels are targeted: none, all, or a single channel.
 */
namespace Prime31
{
	public enum SLKColorchannels
	{
		None,
		All,
		Red,
		Green,
		Blue
	}
}
