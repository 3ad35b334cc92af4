/*
 * Wraps a FileStream whose file begins with a plain salt header. Every byte after the header is
 * XORed with a key of salt bytes followed by password bytes, chosen by the logical position modulo
 * the key length. Position, Length and Seek from Begin all hide the header, so offset 0 is the
 * first byte after it. The constructor reads or writes the header before any other access.
 */
using System;
using System.Text;

using System.IO;

namespace Common.Security
{
    public class MyEncodedFileStream : FileStream
    {
        private int SaltLength = 8;
        public String PassWord = "XXXWord";
        private byte[] Salt;
        private int Quant;
        private byte[] EncText;
        public MyEncodedFileStream(String Path,FileMode mode)
            : base(Path, mode)
        {
            Salt = new byte[SaltLength];
            // This also changes the static MyCoding.SaltLength for every later caller in the
            // process.
            MyCoding.SaltLength = SaltLength;
            switch (mode)
            {
                case FileMode.Open: { base.Read(Salt, 0, Salt.Length); break; }
                // An empty file opened with OpenOrCreate is treated as new and gets a fresh salt.
                case FileMode.OpenOrCreate: { if (base.Length > 0) { base.Read(Salt, 0, Salt.Length); break; } goto case FileMode.CreateNew; }
                case FileMode.Append:
                    {
                        if (base.Length > 0)
                        {
                            // A stream opened for Append cannot read, so the existing salt is read
                            // through a separate read-only stream that tolerates the open writer.
                            using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                fs.Read(Salt, 0, Salt.Length);
                            break;
                        }
                        goto case FileMode.CreateNew;
                    }
                case FileMode.Create:
                case FileMode.Truncate:
                case FileMode.CreateNew: { Salt = MyCoding.GetNewSaltBytes(); base.Write(Salt, 0, Salt.Length); break; }
            }
            // The key length: an 8-byte salt and a 7-character password give 15.
            Quant = SaltLength + PassWord.Length;
            EncText = new byte[Quant];
            byte[] pw = System.Text.Encoding.Default.GetBytes(PassWord);
            Array.Copy(Salt, EncText, SaltLength);
            Array.Copy(pw, 0, EncText, SaltLength, pw.Length);
        }

        public override int Read(byte[] array, int offset, int count)
        {
            // The logical position is taken before reading, so content byte n always pairs with
            // key byte n mod Quant; logical position 20 uses key byte 5.
            long pos = this.Position;
            int newCount = base.Read(array, offset, count);
            MyCoding.DecodeBytesBytes(array, offset, newCount, EncText, Convert.ToInt32(pos % Quant));
                return newCount;
        }
        public override void Write(byte[] array, int offset, int count)
        {
            long pos = this.Position;
            // A copy is encoded, so the caller's buffer stays unchanged.
            byte[] buf = new byte[count];
            Array.Copy(array, offset, buf, 0, count);
            MyCoding.EncodeBytes(buf, 0, count, EncText, Convert.ToInt32(pos % Quant));
            base.Write(buf, 0, count);
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            // Only Begin needs the header offset added; Current and End offsets already land in
            // the right physical place.
            if (origin == SeekOrigin.Begin) return base.Seek(offset + SaltLength, origin);
            else return base.Seek(offset, origin);


        }
        public override long Length
        {
            get
            {
                return base.Length - SaltLength;

            }
        }
        public override int ReadByte()
        {
            int num = base.ReadByte();

            if ((num <= 0xff) && (num >= 0))
                return Convert.ToInt32(MyCoding.DecodeBytesBytes(new byte[1] {Convert.ToByte( num)}, 0, 1, EncText, Convert.ToInt32((this.Position-1) % Quant))[0]);
            else return num;
        }
        public override void WriteByte(byte value)
        {
            // Position is taken before writing, and the modulo inside EncodeBytes reduces it to a
            // key index.
            byte[] bts = MyCoding.EncodeBytes(new byte[1] { value }, 0, 1, EncText, Convert.ToInt32(this.Position));
            base.WriteByte(bts[0]);
        }

        public override long Position
        {
            get
            {
                return base.Position - SaltLength;

            }
            set
            {
                base.Position = value + SaltLength;
            }
        }
        public override bool IsAsync
        {
            get
            {
                return false;
            }
        }
    }
}
