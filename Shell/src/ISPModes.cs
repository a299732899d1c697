/*
 * Lists the app's modes, numbered from 1, so zero matches none.
 */
namespace Shell
{
	public enum ISPModes
	{
		Default = 1,
		Kiosk = 2,
		Jeep = 3
	}
}
