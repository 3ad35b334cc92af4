/*
 * Lists numeric result codes for channel, route, device and data operations; None is zero, so a
 * default value reads as no error, and casting an unlisted integer yields an unnamed value instead
 * of failing.
 */
namespace Interfaces
{
    /// <summary>
    /// Коды ошибок выполнения операций
    /// </summary>
    public enum ISErrorEnum : int
    {
        None = 0,
        UnNecessary = 1,
        NoPrimoryOrSecondaryChannelSet = 2,
        NoChannelsSelected = 3,
        NoRouteToAbonent = 4,
        ChannelNotSupportOperation = 5,
        ChannelIsBusyNow = 6,
        OperationNotSupportsRetranslator = 7,
        NothingToSend = 8,
        NoConnectToMaxModule = 9,
        DeviceNotResponding = 10,
        DeviceResponding = 11,
        PortDamaged = 12,
        DataSizeIsTooBigWhenIncomingRequest = 13,
        ChannelAddressUnknown = 14,
        LoginVipAddressUnknown = 15,
        DataUnParsed = 16
    }
}
