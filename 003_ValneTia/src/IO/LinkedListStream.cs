/*
 * A FIFO byte queue built from a linked list of copied chunks. headOffset counts the bytes already
 * read from the first chunk, and length counts all unread bytes. Every change to this state
 * happens under a lock on chunks. Read copies bytes out and then drops the used chunks or moves
 * the offset forward, while Peek runs the same copy and leaves the state untouched.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValneTia.IO.Streaming
{
    /// <summary>
    /// A thread-safe first-in first-out byte queue: writes append at the end, reads and peeks take
    /// from the front. Length is the number of bytes not yet read.
    /// </summary>
    public class LinkedListStream : Stream
    {
        readonly LinkedList<byte[]> chunks = new LinkedList<byte[]>();
        /// <summary>
        /// While a chunk is queued, this stays between 0 and one less than the first chunk's
        /// length; it goes back to 0 whenever the head chunk is removed.
        /// </summary>
        int headOffset = 0;
        long length = 0;

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { lock (chunks) return length; } }
        /// <summary>
        /// Always 0, because reads always start at the front of the queue.
        /// </summary>
        public override long Position { get { return 0; } set { throw new NotSupportedException(); } }

        public void Write(byte[] data)
        {
            Write(data, 0, data.Length);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // A zero or negative count returns at once, so no empty chunk is ever queued.
            if (count <= 0)
                return;
            // Copies the bytes so that later changes to the caller's buffer do not reach the
            // queue.
            byte[] chunk = new byte[count];
            Buffer.BlockCopy(buffer, offset, chunk, 0, count);
            lock (chunks)
            {
                chunks.AddLast(chunk);
                length += count;
            }
        }

        public int Read(byte[] buffer)
        {
            return Read(buffer, 0, buffer.Length);
        }

        public int Read(byte[] buffer, int count)
        {
            return Read(buffer, 0, count);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (chunks)
            {
                // Copies first, then consumes exactly the bytes copied. Example: chunks of 5 and 3
                // bytes, headOffset 2, count 4. Three bytes come from the first chunk and one from
                // the second; the first chunk is dropped, headOffset becomes 1, and length falls
                // from 6 to 2.
                int copied = Copy(buffer, offset, count);
                int left = copied;
                while (left > 0)
                {
                    int inHead = chunks.First.Value.Length - headOffset;
                    // When left equals what remains in the head, the chunk is removed instead of
                    // leaving headOffset at its end.
                    if (left < inHead)
                    {
                        headOffset += left;
                        break;
                    }
                    left -= inHead;
                    chunks.RemoveFirst();
                    headOffset = 0;
                }
                length -= copied;
                return copied;
            }
        }

        /// <summary>
        /// Copies up to count bytes from the front into buffer without removing them.
        /// </summary>
        public int Peek(byte[] buffer, int count)
        {
            // Always writes at the start of buffer; on an empty queue it returns 0.
            lock (chunks)
                return Copy(buffer, 0, count);
        }

        int Copy(byte[] buffer, int offset, int count)
        {
            int copied = 0;
            int start = headOffset;
            // start applies only to the first chunk, and the loop ends once count bytes are copied
            // or the list runs out.
            for (var node = chunks.First; node != null && copied < count; node = node.Next)
            {
                // Takes the smaller of what is left in this chunk and what is still wanted.
                int n = Math.Min(node.Value.Length - start, count - copied);
                Buffer.BlockCopy(node.Value, start, buffer, offset + copied, n);
                copied += n;
                start = 0;
            }
            return copied;
        }

        public void Clear()
        {
            lock (chunks)
            {
                // Resets all three fields together, so the queue is empty and consistent.
                chunks.Clear();
                headOffset = 0;
                length = 0;
            }
        }

        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
