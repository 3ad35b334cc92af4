/*
 * Reassembles one peer's incoming byte stream into whole packets and sends data back to that peer
 * through the shared NetCore. AppendData collects bytes and moves through states: a packet starts
 * with two '#' bytes, followed by a 4-byte big-endian total length. GetBuffer then cuts one
 * finished packet from the front and keeps any surplus for the next call. The object also carries
 * its creation timestamp and a receive-idle counter that callers increment and reset.
 */
using Common.UserHelper;
using System;
using System.Net;

namespace Common.Net
{
	public class ServerClient
	{
		NetCore netcore;
		//IP точки
		public IPEndPoint EndPoint;
		//Длинна данных которые нам надо принять
		public int NeedDataLen;
		//Длинна данных которые мы уже приняли
		public int CurrentDataLen;
		public BufferStateEnum BufferState = BufferStateEnum.WaitHeader;

		public ServerClient(IPEndPoint Point, NetCore Core)
		{
			EndPoint = Point;
			netcore = Core;
			_startTimeStamp = TimeHelper.GetLongTickCount();
		}
		//Добавляет данные в буфер
		public void AppendData(Byte[] bts)
		{

			// When the buffer is too small it grows to exactly the needed size; it never shrinks,
			// so it keeps its largest size.
			int CurrentBufferLenNew = CurrentDataLen + bts.Length;

			if (buffer.Length < CurrentDataLen + bts.Length)
			{
				Array.Resize<byte>(ref buffer, CurrentDataLen + bts.Length);

				Array.Copy(bts, 0, buffer, CurrentDataLen, bts.Length);
			}
			else
			{
				Array.Copy(bts, 0, buffer, CurrentDataLen, bts.Length);
			}

			CurrentDataLen = CurrentBufferLenNew;

			if (BufferState == BufferStateEnum.WaitHeader)
			{
				if (CurrentDataLen >= 6)//если первый і второй байти "#",то определим сколько нам надо данных
				{
					if (buffer[0] == (int)('#') && buffer[1] == (int)('#'))
					{
						// The length is big-endian and counts the header itself. For bytes ## 00
						// 00 00 0A the packet is 10 bytes, so the state is WaitData after 6 bytes
						// and AllGot at 10.
						NeedDataLen = (buffer[2] << 24) + (buffer[3] << 16) + (buffer[4] << 8) + buffer[5];

						// A length below the 6-byte header can't describe a packet, so all
						// buffered bytes are dropped.
						if (NeedDataLen < 6)
						{
							NeedDataLen = 0;
							CurrentDataLen = 0;
						}
						else
						if (CurrentDataLen == NeedDataLen) BufferState = BufferStateEnum.AllGot;
						else
						if (CurrentDataLen >= NeedDataLen) BufferState = BufferStateEnum.OverFull;
						else
						if (CurrentDataLen < NeedDataLen) BufferState = BufferStateEnum.WaitData;
					}
					else
					{
						// Without the '##' marker the whole buffer is discarded, and parsing
						// restarts with the next bytes.
						CurrentDataLen = 0;
					}
				}
			}
			else
			{
				if (BufferState == BufferStateEnum.WaitData)
				{
					if (CurrentDataLen == NeedDataLen) BufferState = BufferStateEnum.AllGot;
					else
					if (CurrentDataLen >= NeedDataLen) BufferState = BufferStateEnum.OverFull;
					else
					if (CurrentDataLen < NeedDataLen) BufferState = BufferStateEnum.WaitData;
				}
			}

		}
		byte[] buffer = new byte[8192];
		public byte[] GetBuffer()
		{
			// Forces a fresh header parse from the start of the buffer with an empty append, so
			// the state matches the bytes left over from a previous cut.
			BufferState = BufferStateEnum.WaitHeader;
			AppendData(new byte[] { });

			if (BufferState == BufferStateEnum.AllGot)
			{
				byte[] bts = new byte[NeedDataLen];
				Array.Copy(buffer, bts, NeedDataLen);
				CurrentDataLen = 0;
				BufferState = BufferStateEnum.WaitHeader;
				return bts;
			}
			else
			{
				if (BufferState == BufferStateEnum.OverFull)
				{
					byte[] bts = new byte[NeedDataLen];
					Array.Copy(buffer, bts, NeedDataLen);
					// Moves the surplus bytes to the front of the buffer; the state stays OverFull
					// until the next GetBuffer re-parses.
					Array.Copy(buffer, NeedDataLen, buffer, 0, CurrentDataLen - NeedDataLen);
					CurrentDataLen -= NeedDataLen;
					return bts;
				}
				else
				{
					return new byte[] { };
				}
			}
		}

		public bool SendData(string Sign, byte[] bts)
		{
			return netcore.SendData(EndPoint, Sign, HostProtocolCommandsEnum.SendData, bts);
		}

		/// <summary>
		/// временная метка создания объекта
		/// </summary>
		private ulong _startTimeStamp;
		/// <summary>
		/// таймер прошедшего времени с момента последней операции
		/// </summary>
		private int _lastReceiveTicks = 0;

		public ulong StartTimeStamp
		{
			get { return _startTimeStamp; }
		}
		public int LastReceiveTicks
		{
			get { return _lastReceiveTicks; }
		}

		public void ResetLastReceiveTicks()
		{
			_lastReceiveTicks = 0;
		}
		/// <summary>
		/// Counts ticks since the last receive; nothing here changes it except this method and
		/// ResetLastReceiveTicks.
		/// </summary>
		public void IncreaseLastReceiveTicks()
		{
			_lastReceiveTicks++;
		}

		public int ID = -1;

		public string UserGUID;

		public object Tag;
	}
}
