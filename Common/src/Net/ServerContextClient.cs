/*
 * Both SendData overloads return true without using their argument.
 */
namespace Common.Net
{
	public class ServerContextClient
	{
		public bool SendData(byte[] bts)
		{
			return true;
		}

		public bool SendData(string data)
		{
			return true;
		}
	}
}
