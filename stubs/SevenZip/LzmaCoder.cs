// Stand-in for the LZMA SDK coder (SevenZip.Compression.LZMA.Encoder/Decoder, SevenZip.CoderPropID),
// written from its callers in Common (UpdateMakerForm, VersionManager). The LZMA SDK is not
// served here; the data is really compressed, handed on to the framework's Deflate. The 5-byte
// property header keeps the layout the callers read and write (lc/lp/pb byte, dictionary size).
using System;
using System.IO;
using System.IO.Compression;

namespace SevenZip
{
    /// <summary>
    /// Encoder and Decoder pass data through Deflate, so streams made here cannot be read by the
    /// LZMA SDK, nor its streams here.
    /// </summary>
    public enum CoderPropID
    {
        DictionarySize,
        PosStateBits,
        LitContextBits,
        LitPosBits,
        Algorithm,
        NumFastBytes,
        MatchFinder,
        EndMarker
    }

    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        int _dictionarySize = 1 << 22;
        int _posStateBits = 2;
        int _litContextBits = 3;
        int _litPosBits = 0;

        /// <summary>
        /// The LZMA SDK applies Algorithm, NumFastBytes, MatchFinder and EndMarker and rejects
        /// out-of-range values with InvalidParamException; this stub ignores those four IDs and
        /// stores the rest unchecked.
        /// </summary>
        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            if (propIDs == null || properties == null || propIDs.Length != properties.Length)
                throw new ArgumentException("LZMA coder properties");
            for (int i = 0; i < propIDs.Length; i++)
            {
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize: _dictionarySize = (int)properties[i]; break;
                    case CoderPropID.PosStateBits: _posStateBits = (int)properties[i]; break;
                    case CoderPropID.LitContextBits: _litContextBits = (int)properties[i]; break;
                    case CoderPropID.LitPosBits: _litPosBits = (int)properties[i]; break;
                }
            }
        }

        public void WriteCoderProperties(Stream outStream)
        {
            outStream.WriteByte((byte)((_posStateBits * 5 + _litPosBits) * 9 + _litContextBits));
            for (int i = 0; i < 4; i++)
                outStream.WriteByte((byte)(_dictionarySize >> (8 * i)));
        }

        /// <summary>
        /// Compresses inStream (inSize bytes, or to its end when negative) into outStream.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            long done = 0;
            using (var deflate = new DeflateStream(outStream, CompressionLevel.Optimal, true))
            {
                byte[] buffer = new byte[81920];
                while (inSize < 0 || done < inSize)
                {
                    int want = inSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, inSize - done);
                    int read = inStream.Read(buffer, 0, want);
                    if (read <= 0) break;
                    deflate.Write(buffer, 0, read);
                    done += read;
                    if (progress != null) progress.SetProgress(done, -1);
                }
            }
        }
    }

    public class Decoder
    {
        /// <summary>
        /// Unlike the LZMA SDK, which takes lc, lp, pb and dictionary size from these bytes, this
        /// stub only validates and stores nothing, and it throws ArgumentException rather than
        /// InvalidParamException.
        /// </summary>
        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5 || properties[0] >= 9 * 5 * 5)
                throw new ArgumentException("LZMA coder properties");
        }

        /// <summary>
        /// Decompresses inSize bytes of inStream (to its end when negative) and writes outSize
        /// bytes (all when negative) to outStream.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            var packed = new MemoryStream();
            byte[] buffer = new byte[81920];
            while (inSize < 0 || packed.Length < inSize)
            {
                int want = inSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, inSize - packed.Length);
                int read = inStream.Read(buffer, 0, want);
                if (read <= 0) break;
                packed.Write(buffer, 0, read);
            }
            packed.Position = 0;
            long done = 0;
            using (var inflate = new DeflateStream(packed, CompressionMode.Decompress))
            {
                while (outSize < 0 || done < outSize)
                {
                    int want = outSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, outSize - done);
                    int read = inflate.Read(buffer, 0, want);
                    if (read <= 0) break;
                    outStream.Write(buffer, 0, read);
                    done += read;
                    if (progress != null) progress.SetProgress(packed.Position, done);
                }
            }
            if (outSize >= 0 && done != outSize)
                throw new InvalidDataException("LZMA data error");
        }
    }
}
