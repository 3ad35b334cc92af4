/*
 * Parses a received packet into a two-character sign, a command byte and a payload, keeping the
 * sender endpoint.
 */
using System;
using System.Net;
using Common.UserHelper;
using System.Data.SQLite;
using Common.Plugin;
using Interfaces.Plugin;

namespace Common.Net
{
	/// <summary>
	/// Базовый класс сообщения протокола
	/// </summary>
	public class HostProtoMessage
	{
		public HostProtocolCommandsEnum Command = HostProtocolCommandsEnum.EchoPing;
		public string Sign;
		public byte[] Data;
		public System.Net.IPEndPoint Point;
		public HostProtoMessage(byte[] bts, System.Net.IPEndPoint point)
		{
			if (bts.Length >= 9)//6 бит - 2 на длину индентификатора и 4 на длину всего пакета
			{
				Sign = ((char)(bts[6])).ToString() + ((char)(bts[7])).ToString();
				Command = (HostProtocolCommandsEnum)(bts[8]);

				// Big-endian total length from bytes 2–5; e.g. 12 yields Data of the 3 bytes at
				// 9–11.
				int len = (bts[2] << 24) + (bts[3] << 16) + (bts[4] << 8) + bts[5];
				if (len >= 9 && len <= bts.Length)
				{
					// Overwrites the front of the caller's buffer; on a bad length Data stays
					// null.
					Array.Copy(bts, 9, bts, 0, len - 9);

					Array.Resize<byte>(ref bts, len - 9);

					Data = bts;
				}
			}
			Point = point;
		}
	}
}
