using System;
using System.IO;
using Torsalin.Common.Collections;

namespace Torsalin.Common.IO
{
    /// <summary>
    /// FIFO byte stream over a queue of byte arrays. Each Write enqueues one copied block, and each
    /// Read takes at most one block.
    /// </summary>
    public class FastFifoStream : Stream
    {
        public long length=0;
        private const int defaulyBlockCount=512; // по умолчанию блоков 512
        FastSyncQueue internalQueue=null;
        byte[] pendingTail=null;

        bool disposed=false;
        bool queueOwner=false;

        public FastFifoStream() : this (defaulyBlockCount)
        {}

        /// <summary>
        /// The caller owns this queue, so disposing the stream leaves it alone.
        /// </summary>
        public FastFifoStream(FastSyncQueue queue)
        {
            this.internalQueue=queue;
            queueOwner=false;
        }
        
        public FastFifoStream(int blockCount)
        {
            uint blocks=0;
            // Zero or negative counts fall back to 512 blocks.
            if(blockCount>0)
                blocks=Convert.ToUInt32(blockCount);
            else
                blocks=defaulyBlockCount;

            internalQueue=new FastSyncQueue(blocks);
            queueOwner=true;
        }

        ~FastFifoStream()
        {
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose (disposing);
            if(!disposed)
            {
                if(queueOwner && internalQueue!=null)
                {
                    internalQueue.Dispose();
                    internalQueue=null;
                }
            }
            disposed=true;
        }

        override public bool CanRead 
        {
            get { return true; }
        }

        override public bool CanSeek 
        {
            get { return false; }
        }

        override public bool CanWrite
        {
            get { return true; }
        }

        override public long Length
        {
            get
            {

                // length counts bytes in accepted blocks; a negative value is reported as 0.
                if(length < 0) return 0;
                else return length;
            }
        }

        /// <summary>
        /// Position is always 0 and setting it does nothing. Seeking is not supported.
        /// </summary>
        override public long Position 
        {
            get
            {
                // returning unreliable Position value confuses lots of tools including HttpWebRequest and mp3 player (it calculates track duration by Position change speed).
                return 0;
            }
            set
            {
            }
        }


        /// <summary>
        /// Close calls Flush, which does nothing here, and then releases the stream.
        /// </summary>
        override public void Close()
        {
            Flush();
            base.Close();
        }

        override public void Flush()
        {
        }

        override public void SetLength(long len)
        {
        }

        override public long Seek(long pos, SeekOrigin o)
        {
            return 0;
        }


        override public int Read(byte[] buf, int ofs, int count)
        {
            byte[] extracted=null;

            // Extract returning null means no block is available, and Read returns 0.
            extracted=pendingTail;
            pendingTail=null;
            if(extracted==null) extracted=(byte[])this.internalQueue.Extract();
            if(extracted==null) return 0;

            // The whole block is subtracted, then the unread tail is added back when it is kept. For
            // example, a 100-byte block read with count 40 gives -100 then +60, a net -40.
            length -= extracted.Length;
            Array.Copy(extracted, 0, buf, ofs, Math.Min(extracted.Length, count)); // copy to look-ahead buffer

            int returnValue=Math.Min(extracted.Length, count); // actual number of bytes returned is up to count bytes

            // The unread tail is kept and served first by the next Read.
            if (extracted.Length > count)  // if we did not use all available bytes in this request
            {
                pendingTail=new byte[extracted.Length-count];
                Array.Copy(extracted, count, pendingTail, 0, pendingTail.Length);
                length += pendingTail.Length;
            }

            return returnValue;
        }

        override public void Write(byte[] buf, int ofs, int count)
        {
            try
            {
                byte[] copiedFrom=null;
                // The data is copied so the caller can reuse buf after Write returns.
                copiedFrom=new byte[count];
            Array.Copy(buf,ofs,copiedFrom,0,Math.Min(buf.Length, count)); // створити копію масиву

                // length grows only when the queue accepts the block.
                if(this.internalQueue.AddOrReplace(copiedFrom))
                    length += count;
            }
            catch
            {
                throw;
            }
        }
    }
}
