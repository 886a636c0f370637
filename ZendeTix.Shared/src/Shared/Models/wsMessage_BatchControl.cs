/*
 * Turns a batch-control message into bytes and back. After the base header it holds a type byte, a
 * count byte, Count four-byte IDs, a value byte, a four-byte parameter, an index byte and then a
 * tail. ToByte and FromByte handle the fields in the same order, so a change to one must be
 * matched in the other.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Shared.Models
{
    public class wsMessage_BatchControl : ZendeTix.Shared.Model.wsMessage
    {
        public byte Type;
        public byte Count;
        public List<int> listID;
        public byte Value;
        public int Para;
        public byte Index;

        public override byte[] ToByte()
        {
            return ToByte(true);
        }

        public byte[] ToByte(bool autoSum = true)
        {
            List<byte> bufferList = new List<byte>();
            bufferList.AddRange(base.ToByte());
            bufferList.Add(Type);
            // Count is written as set, not taken from listID, so it must equal listID.Count; with
            // Count 2 and three IDs, FromByte would read the third ID's first byte as Value.
            bufferList.Add(Count);
            foreach (var WinID in listID)
            {
                bufferList.AddRange(BitConverter.GetBytes(WinID));
            }
            bufferList.Add(Value);
            bufferList.AddRange(BitConverter.GetBytes(Para));
            bufferList.Add(Index);
            bufferList.AddRange(TailToByte(bufferList, true));
            return bufferList.ToArray();
        }

        public override void FromByte(byte[] buf)
        {
            base.FromByte(buf);
            // Parsing starts at headSize, just past the header that base.FromByte consumed.
            var i = headSize;
            var n = head.Length;
            var m = headSize;
            this.Type = buf[i];
            i++;
            this.Count = buf[i];
            i++;
            this.listID = new List<int>();
            for (var k = 0; k < Count; k++)
            {
                this.listID.Add(BitConverter.ToInt32(buf, i));
                i += 4;
            }
            this.Value = buf[i];
            i += 1;
            this.Para = BitConverter.ToInt32(buf, i);
            i += 4;
            this.Index = buf[i];
            i += 1;
            // i now points past Index, where the tail written by TailToByte begins.
            TailFromByte(buf, i);
        }
    }
}
