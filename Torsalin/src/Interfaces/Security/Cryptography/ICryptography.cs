/*
 * Declares a byte-array encoder and decoder whose key and initial vector are read and set as
 * properties.
 */
namespace Torsalin.Interfaces.Security.Cryptography
{
    /// <summary>
    /// Симметричный шифровщик массивов байт.
    /// </summary>
    public interface ICryptography
    {
        byte[] Key { get; set; }

        byte[] InitialVector { get; set; }

        byte[] Encode(byte[] data);

        byte[] Decode(byte[] data);
    }
}
