/*
 * Reads and writes raw bytes on a dongle, and pings it.
 */
namespace Torsalin.Security.Dongle.Client
{
    public interface IDongleWrapper
    {
        byte[] ReadDongleData();

        void WriteDongleData(byte[] data);

        bool Ping();
    }
}
