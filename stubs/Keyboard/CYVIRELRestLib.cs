/*
 * Stand-in for the maker's keyboard library, which can't be had here: only the member the app
 * calls. There is no custom keyboard on this machine, so it says so and does nothing else.
 */
public class CYVIRELRestLib
{
	public void initialise_keyboard()
	{
		System.Console.WriteLine("[keyboard] stand-in: no custom keyboard");
	}
}
