/*
 * Encrypts an XML element or a string to bytes, with a separate decrypt method for each result
 * type.
 */
using System.Xml.Linq;

namespace Torsalin.Security.Dongle
{
    public interface IDongleCrypter
    {
        byte[] Encrypt(XElement element);

        byte[] Encrypt(string element);

        XElement Decrypt(byte[] data);

        string DecryptString(byte[] data);
    }
}
