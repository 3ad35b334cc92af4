/*
 * Wraps a Rijndael symmetric algorithm for encrypting and decrypting whole byte arrays and for
 * building stream encryptors. The key, IV and their bit sizes are read and set straight on the
 * single algorithm instance, so every later call to Encode, Decode or GetCryptoStream uses
 * whatever was set last. GetCryptoStream can write the IV ahead of the ciphertext, or read it back
 * from there, so that a writer and a reader using the same option agree on the stream layout.
 * Dispose releases the algorithm and nulls the field.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using Torsalin.Interfaces.Security.Cryptography;

namespace Torsalin.Security.Cryptography
{
    public class RijndaelCryptography : ICryptography, IDisposable
    {

        /// <summary>
        /// The one algorithm instance behind all properties and methods; its KeySize, BlockSize,
        /// Key and IV are the object's whole state.
        /// </summary>
        private SymmetricAlgorithm alorithm;

        /// <summary>
        /// Size in bits, not bytes; a 256 here means a 32-byte Key.
        /// </summary>
        public int KeyLength
        {
            get
            {
                return alorithm.KeySize;
            }
            set
            {
                alorithm.KeySize = value;
            }
        }

        /// <summary>
        /// Exposes the algorithm's block size in bits, which is also the IV size; 128 gives a
        /// 16-byte IV.
        /// </summary>
        public int IVLength
        {
            get
            {
                return alorithm.BlockSize;
            }
            set
            {
                alorithm.BlockSize = value;
            }
        }

        public byte[] Key
        {
            get
            {
                return alorithm.Key;
            }
            set
            {
                byte[] tmpKey = (byte[])value.Clone();
                // A key whose bit length differs from KeySize is truncated or zero-padded to
                // KeySize/8 bytes. For example, with KeySize 256, a 16-byte key becomes 32 bytes
                // with 16 trailing zeros. The caller's array is cloned first, so it is left
                // unchanged.
                if (value.Length * 8 != alorithm.KeySize)
                {
                    Array.Resize<byte>(ref tmpKey, alorithm.KeySize / 8);
                }
                alorithm.Key = tmpKey;
            }
        }

        public byte[] InitialVector
        {
            get
            {
                return alorithm.IV;
            }
            set
            {
                alorithm.IV = value;
            }
        }

        public RijndaelCryptography()
        {
            alorithm = new RijndaelManaged();
        }

        /// <summary>
        /// Шифрует переданый массив байт.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public byte[] Encode(byte[] data)
        {
            ICryptoTransform enc = alorithm.CreateEncryptor();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream encStream = new CryptoStream(memoryStream, enc, CryptoStreamMode.Write))
                {
                    encStream.Write(data, 0, data.Length);
                    // Writes the padded final block into the memory stream; ToArray is called
                    // before the streams are disposed, so it returns the full ciphertext.
                    encStream.FlushFinalBlock();

                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Дешифрует переданый массив байт.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public byte[] Decode(byte[] data)
        {
            ICryptoTransform dec = alorithm.CreateDecryptor();
            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                using (CryptoStream decStream = new CryptoStream(memoryStream, dec, CryptoStreamMode.Read))
                {
                    // The buffer has the ciphertext's length, which is never shorter than the
                    // plaintext; the result is then cut to the bytes actually decoded.
                    byte[] result = new byte[data.Length];
                    int total = 0, read;
                    // CryptoStream.Read may return fewer bytes than asked for, so reading
                    // continues until it returns 0.
                    while ((read = decStream.Read(result, total, result.Length - total)) > 0)
                        total += read;
                    Array.Resize<byte>(ref result, total);

                    return result;
                }
            }
        }

        public void ReGenerateKey()
        {
            // Replaces the key with a new random one of the current KeySize.
            alorithm.GenerateKey();
        }

        public void ReGenerateIV()
        {
            alorithm.GenerateIV();
        }

        private void CheckIVLength()
        {
            // Resizes the IV to exactly BlockSize/8 bytes, truncating or zero-padding it, so the
            // IV prefix written by GetCryptoStream has the same length the reading side consumes.
            if (alorithm.IV.Length * 8 != alorithm.BlockSize)
            {
                byte[] tmpIV = (byte[])alorithm.IV.Clone();
                Array.Resize<byte>(ref tmpIV, alorithm.BlockSize / 8);
                alorithm.IV = tmpIV;
            }
        }

        /// <summary>
        /// Возвращает поточный шифровщик
        /// </summary>
        /// <param name="BaseStream"></param>
        /// <param name="Mode"></param>
        /// <param name="IncludeIV">Указывает нужно ли записать IV в поток в начале или же читать его из потока</param>
        /// <returns></returns>
        public CryptoStream GetCryptoStream(Stream BaseStream, CryptoStreamMode Mode, bool IncludeIV)
        {
            if (Mode == CryptoStreamMode.Read)
            {
                // Takes the first BlockSize/8 bytes of the base stream as the IV and stores it on
                // the algorithm, so it stays in effect for later calls as well.
                if (IncludeIV)
                {
                    byte[] tmpIV = new byte[alorithm.BlockSize / 8];
                    BaseStream.Read(tmpIV, 0, alorithm.BlockSize / 8);
                    alorithm.IV = tmpIV;
                }

                var dec = alorithm.CreateDecryptor();
                return new CryptoStream(BaseStream, dec, Mode);
            }
            else
            {
                if (IncludeIV)
                {
                    CheckIVLength();
                    // Writes the IV in the clear before any ciphertext; a reader created with
                    // IncludeIV true expects exactly this prefix.
                    BaseStream.Write(alorithm.IV, 0, alorithm.BlockSize / 8);
                }

                var enc = alorithm.CreateEncryptor();
                return new CryptoStream(BaseStream, enc, Mode);
            }
        }

        #region IDisposable Members
        private bool _disposed;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing && this.alorithm != null)
                {
                    this.alorithm.Dispose();
                }
                // After disposal the field is null, so the properties and methods can no longer be
                // used; the flag makes repeated Dispose calls do nothing.
                this.alorithm = null;
                this._disposed = true;
            }
        }
        #endregion
    }
}
