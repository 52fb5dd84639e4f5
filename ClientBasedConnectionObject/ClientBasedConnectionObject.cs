/*
 * Declares an empty public class whose only member is a parameterless constructor that does
 * nothing.
 */
namespace ClientBasedConnectionObject
{
	public class ClientBasedConnectionObject
	{
		public ClientBasedConnectionObject()
		{
		}
	}
}
