/*
 * Client for the backing service, built from a service URL string.
 */
namespace ALDEREL.Framework
{
	using System.Xml.Serialization;

	public class ALDERELServiceClient
	{
		private string url;

		public ALDERELServiceClient(string url)
		{
		}

	}
}
