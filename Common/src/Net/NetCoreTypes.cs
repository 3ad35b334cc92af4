using System.Net;

namespace Common.Net
{
	/// <summary>
	/// Команды протокола сервера сопряжения (байт 8 пакета)
	/// </summary>
	public enum HostProtocolCommandsEnum : byte
	{
		EchoPing,
		GetDBString,
		Register,
		SendData
	}

	/// <summary>
	/// Состояние буфера приёма пакета
	/// </summary>
	public enum BufferStateEnum
	{
		WaitHeader,
		WaitData,
		AllGot,
		OverFull
	}

	public enum NetCoreWorkingTypeEnum
	{
		AsServer,
		AsClient
	}

	public delegate void ClientConnectStatusChangedDelegate(IPEndPoint p_endPoint);
	public delegate void NetCoreServerClientSilenceDetected(ServerClient p_serverClient);
	public delegate void NetCoreConnectionSettingsChanged(string p_host, int p_port);
}
