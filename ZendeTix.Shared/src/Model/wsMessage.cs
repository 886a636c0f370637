/*
 * Encodes and decodes the binary frames of a websocket message protocol. Each frame starts with a
 * 13-byte header (two marker bytes, a 16-bit length, a command byte, then 32-bit source and
 * destination ids) and ends with a 2-byte tail: an XOR checksum and the TAIL marker. The wsMessage
 * base class writes and reads the header and tail. Each subclass's ToByte puts its body between
 * them, and an overriding FromByte reads the header, then the body from offset 13, then the tail.
 * Multi-byte fields go through BitConverter, so byte order follows the machine's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZendeTix.Shared.Model
{
    using Core.Foundation;

    /// <summary>
    /// Header fields in wire order. Length is written exactly as stored, because no ToByte here
    /// computes it, so senders must set it themselves.
    /// </summary>
    public class wsHead
    {
        public byte Head1;
        public byte Head2;
        public UInt16 Length;
        public eMsgCmd cmd;
        public Int32 sourceid;
        public Int32 destid;
        public wsHead()
        {

        }
    }

    public class wsTail
    {
        public byte Sum;
        public byte Tail;

        public wsTail()
        {

        }
    }

    public class wsMessage: ViewModelBase
    {
        /// <summary>
        /// HEAD1 and HEAD2 open a frame and TAIL closes it. Decoding stores whatever bytes arrive,
        /// and Verification compares only the checksum, not these markers.
        /// </summary>
        public const byte HEAD1 = 0xfa;
        public const byte HEAD2 = 0xf0;
        public const byte TAIL = 0xfe;
        /// <summary>
        /// 1 + 1 + 2 + 1 + 4 + 4 bytes: the fixed header length, and the offset where every body
        /// starts.
        /// </summary>
        public int headSize => 13;
        public wsHead head = new wsHead();
        public wsTail tail = new wsTail();

        /// <summary>
        /// Writes the marker bytes into the header before serializing, so callers need not set
        /// them; the result is always 13 bytes.
        /// </summary>
        public virtual byte[] ToByte()
        {
            head.Head1 = HEAD1;
            head.Head2 = HEAD2;

            List<byte> headbuf = new List<byte>();
            headbuf.Add(head.Head1);
            headbuf.Add(head.Head2);

            // BitConverter writes in machine byte order, so on little-endian devices the least
            // significant byte of Length and of both ids comes first.
            headbuf.AddRange(BitConverter.GetBytes(head.Length));

            // The command enum is cast to a single byte on the wire.
            headbuf.Add((byte)head.cmd);
            headbuf.AddRange(BitConverter.GetBytes(head.sourceid));
            headbuf.AddRange(BitConverter.GetBytes(head.destid));

            return headbuf.ToArray();
        }

        public virtual void FromByte(byte[] buf)
        {
            try
            {
                int index = 0;

                // Preset to HeatBeat, so a buffer shorter than 13 bytes leaves the message classed
                // as a heartbeat with its other header fields unchanged.
                head.cmd = eMsgCmd.HeatBeat;
                if (buf.Length >= headSize)
                {
                    head.Head1 = buf[index]; index += 1;

                    head.Head2 = buf[index]; index += 1;

                    // Read as a signed 16-bit value and cast back, which keeps the same bit
                    // pattern, so lengths above 32767 survive the round trip.
                    head.Length = (UInt16)BitConverter.ToInt16(buf, index); index += 2;
                    head.cmd = (eMsgCmd)buf[index]; index += 1;
                    head.sourceid = BitConverter.ToInt32(buf, index); index += 4;
                    head.destid = BitConverter.ToInt32(buf, index); index += 4;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the 2-byte tail for bytes already serialized: the XOR of every byte in r (header
        /// and body), then TAIL. With autoSum false the checksum byte is 0. Example: r = {0x01,
        /// 0x03} gives sum 0x02 and tail {0x02, 0xFE}.
        /// </summary>
        public virtual List<byte> TailToByte(List<byte> r, bool autoSum = true)
        {
            var buf = new List<byte>();

            byte sum1 = 0;
            if (autoSum)
            {
                for (int i = 0; i < r.Count; i++)
                {
                    sum1 = (byte)(sum1 ^ r[i]);
                }

            }

                buf.Add(sum1);
                buf.Add(TAIL);
             


            return buf;
        }

        public virtual void TailFromByte(byte[] buf, int index)
        {
            try
            {
                // Both tail bytes must lie inside the buffer; otherwise tail keeps its previous
                // values and no error is raised.
                if (buf.Length > (index + 1))
                {
                    tail.Sum = buf[index];
                    tail.Tail = buf[index + 1];

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Accepts a whole frame only when its second-to-last byte equals the XOR of all bytes
        /// before it. Anything under 15 bytes (13 header plus 2 tail) is rejected, and the final
        /// marker byte is not checked.
        /// </summary>
        public virtual bool Verification(byte[] buf)
        {
            if (buf.Length<15)
            {
                return false;
            }

            byte sum = 0;

            int i = 0;
            // After the loop, i equals buf.Length - 2, the index of the checksum byte compared
            // below.
            for (i = 0; i < buf.Length-2; i++)
            {
                sum = (byte)(sum ^ buf[i]);
            }

            if (sum != buf[i])
            {
                return false;
            }

            return true;
        }

    }

    public class wsMessage_Control:wsMessage
    {
        public byte Type;   //Type关机，开机
        public Int32 id;   //设备ID
        public byte Value;   //值
        public int Para;   //参数
        public byte[] Alt;   //曲线亮度
        public byte Index; //下标

        public override byte[] ToByte()
        {
            return this.ToByte(true);
        }

        /// <summary>
        /// Body after the header: Type, 4-byte id, Value, 4-byte Para, the Alt bytes if any, then
        /// Index. With no Alt the frame is 13 + 11 + 2 = 26 bytes.
        /// </summary>
        public byte[] ToByte(bool autoSum = true)
        {
            // This local list named head hides the header field of the same name; base.ToByte()
            // still serializes the field.
            var head = new List<byte>();

            head.AddRange(base.ToByte());

            head.Add(Type);
            head.AddRange(BitConverter.GetBytes(this.id));
            head.Add(Value);
            head.AddRange(BitConverter.GetBytes(Para));
            if(Alt!=null && Alt.Count()>0)
                head.AddRange(Alt);
            head.Add(this.Index);

            // The checksum covers all header and body bytes gathered so far.
            head.AddRange(base.TailToByte(head, true));

            return head.ToArray();

        }

        /// <summary>
        /// There is no try block here, unlike the base FromByte, so a buffer too short for the
        /// fixed fields throws out of this method.
        /// </summary>
        public override void FromByte(byte[] buf)
        {
            base.FromByte(buf);

            int index = headSize;

            Type = buf[index]; index++;
            id = BitConverter.ToInt32(buf, index);index+=4;
            Value = buf[index]; index++;
            Para = BitConverter.ToInt32(buf, index); index += 4;

            // Alt's length comes from the header: Length minus the 13 header bytes minus the 11
            // fixed body bytes (Type, id, Value, Para, Index). Length 30 gives 6 Alt bytes. A
            // negative result, or one larger than the bytes left, leaves Alt unchanged and index
            // where it was.
            int len = head.Length - headSize - 11;
            if (len >= 0 && len <= buf.Length - index)
            {
                Alt = new byte[len];
                Array.Copy(buf, index, Alt, 0, Alt.Length);
                index += Alt.Length;
            }

            // index is moved past Alt, so Index and the tail are read after the Alt bytes.
            Index= buf[index]; index += 1;
            base.TailFromByte(buf, index);

        }
    }

    public class wsMessage_DevStats : wsMessage
    {
        public byte Type;
        public Int32 id;
        public bool Open;
        public byte PlayStats;   //播放状态
        public byte Brightness;   //亮度档位
        public byte S;     //自定义亮度值
        public byte Parameter;    //参数
        public byte ControlIndex;      //控制指令下标
        public Int32 FileID;
        public Int32 Speed;
        public Int32 WifiSignal;
        public byte Standby;
        public Int32 BadLight;  //坏灯

        public int TailSize => 23;

        public override byte[] ToByte()
        {
            return this.ToByte(true);
        }

        /// <summary>
        /// Fixed 26-byte body: Type, id, one packed flag byte, S, Parameter, ControlIndex, FileID,
        /// Speed, WifiSignal, Standby and BadLight. With header and tail the frame is 41 bytes.
        /// </summary>
        public byte[] ToByte(bool autoSum = true)
        {
            var head = new List<byte>();

            head.AddRange(base.ToByte());
            head.Add(Type);
            head.AddRange(BitConverter.GetBytes(this.id));
            // Packs Open into bit 0, PlayStats (masked to 2 bits) into bits 1-2 and Brightness
            // into bits 4-7; bit 3 stays 0. Open true, PlayStats 2 and Brightness 5 give 1 + 4 +
            // 80 = 0x55. Brightness must stay below 16, because Convert.ToByte throws
            // OverflowException for values above 255.
            byte temp = 0x00;
            temp += Convert.ToByte(Open ? 1 : 0);
            temp += Convert.ToByte((PlayStats & 0x03) << 1);
            temp += Convert.ToByte(Brightness << 4);
            head.Add(temp);
            head.Add(S);
            head.Add(Parameter);
            head.Add(ControlIndex);

            head.AddRange(BitConverter.GetBytes(FileID));
            head.AddRange(BitConverter.GetBytes(Speed));
            head.AddRange(BitConverter.GetBytes(WifiSignal));
            head.Add(Standby);
            head.AddRange(BitConverter.GetBytes(BadLight));
            head.AddRange(base.TailToByte(head, true));
            return head.ToArray();
        }

        public override void FromByte(byte[] buf)
        {
            // The try block swallows any failure, so a truncated buffer leaves the fields read
            // before the failure set and the rest unchanged.
            try
            {
                int index = 0;
                base.FromByte(buf);
                index += headSize;

                Type = buf[index]; index += 1;
                id = BitConverter.ToInt32(buf, index); index += 4;

                // Unpacks the same flag byte. 0x55 gives Open true, PlayStats (0x55 >> 1) & 3 = 2
                // and Brightness 0x55 >> 4 = 5. index moves on only after Brightness, since all
                // three share the byte.
                Open = ((buf[index] & 0x01) == 0x01) ? true : false;

                PlayStats = Convert.ToByte(buf[index] >> 1 & 0x03);
                Brightness = Convert.ToByte(buf[index] >> 4); index += 1;
                S = buf[index]; index += 1;
                Parameter = buf[index]; index += 1;
                ControlIndex = buf[index]; index += 1;

                FileID = BitConverter.ToInt32(buf, index); index += 4;
                Speed = BitConverter.ToInt32(buf, index); index += 4;
                WifiSignal = BitConverter.ToInt32(buf, index); index += 4;
                Standby = buf[index]; index += 1;
                BadLight = BitConverter.ToInt32(buf, index); index += 4;

                base.TailFromByte(buf, index);

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Serializes the current fields, parses those bytes into a fresh instance, and compares
        /// the tail.Sum that instance ends up with against this instance's stored tail.Sum.
        /// </summary>
        public bool CheckSum()
        {
            var obj = new wsMessage_DevStats();
            obj.FromByte(this.ToByte(false));
            if (this.tail.Sum == obj.tail.Sum)
            {
                return true;
            }
            return false;
        }

    }

    public class wsMessage_Feedback : wsMessage
    {
        public byte CMD; //指令类型：0x39、0x3F、0xF1
        public byte Stats; //回复结果：0xFF指令执行成功
        public byte Index; //下标

        public int TailSize => 23;

        public override byte[] ToByte()
        {
            return this.ToByte(true);
        }

        /// <summary>
        /// Body is CMD, Stats and Index, one byte each, giving an 18-byte frame.
        /// </summary>
        public byte[] ToByte(bool autoSum = true)
        {
            var head = new List<byte>();

            head.AddRange(base.ToByte());
            head.Add(CMD);
            head.Add(Stats);
            head.Add(Index);
            head.AddRange(base.TailToByte(head, true));
            return head.ToArray();
        }

        /// <summary>
        /// Reads the three body bytes from offset 13 and the tail from offset 16, with no length
        /// check or try block.
        /// </summary>
        public override void FromByte(byte[] buf)
        {
            base.FromByte(buf);
            int index = headSize;

            CMD = buf[index]; index += 1;
            Stats = buf[index]; index += 1;
            Index = buf[index]; index += 1;
            base.TailFromByte(buf, index);

        }

        /// <summary>
        /// Same round-trip comparison of tail.Sum as in wsMessage_DevStats.
        /// </summary>
        public bool CheckSum()
        {
            var obj = new wsMessage_Feedback();
            obj.FromByte(this.ToByte(false));
            if (this.tail.Sum == obj.tail.Sum)
            {
                return true;
            }
            return false;
        }
    }

    public class wsMessage_FileModify : wsMessage
    {
        public byte Type;
        public Int32 FileId;
        public byte Operation;

        public override byte[] ToByte()
        {
            return this.ToByte(true);
        }

        /// <summary>
        /// Operation is optional on the wire. A value of 0xFF in the field means it is left out,
        /// giving a 20-byte frame instead of 21.
        /// </summary>
        public byte[] ToByte(bool autoSum = true)
        {
            var head = new List<byte>();

            head.AddRange(base.ToByte());
            head.Add(Type);
            head.AddRange(BitConverter.GetBytes(this.FileId));
            if (Operation != 0xFF)
            {
                head.Add(Operation);
            }
            head.AddRange(base.TailToByte(head, true));
            return head.ToArray();
        }

        public override void FromByte(byte[] buf)
        {
            base.FromByte(buf);
            int index = headSize;

            Type = buf[index]; index += 1;
            FileId = BitConverter.ToInt32(buf, index); index += 4;
            // A buffer longer than 20 bytes is taken to carry Operation. Otherwise Operation is
            // set to 0xFF, so a later ToByte leaves it out again.
            if (buf.Length > 20)
            {
                Operation = buf[index]; index += 1;
            }
            else
            {
                Operation = 0xFF;
            }
            base.TailFromByte(buf, index);

        }

    }

    public class wsMessage_HeartBeat : wsMessage
    {
        public uint par;
        /// <summary>
        /// Sets the command up front, so a new heartbeat is labelled as one before it is
        /// serialized.
        /// </summary>
        public wsMessage_HeartBeat()
        {
            head.cmd = eMsgCmd.HeatBeat;
        }

        /// <summary>
        /// Writes the 4-byte par after the header, 19 bytes in all. This override takes no autoSum
        /// flag and always computes the checksum.
        /// </summary>
        public override byte[] ToByte()
        {
            var head = new List<byte>();

            head.AddRange(base.ToByte());
            head.AddRange(BitConverter.GetBytes(this.par));

            head.AddRange(base.TailToByte(head, true));

            return head.ToArray();

        }

        public override void FromByte(byte[] buf)
        {
            try
            {
                int index = 0;
                base.FromByte(buf);

                index += headSize;

                // Reads par directly at offset 13; index is kept only to place the tail read at
                // offset 17.
                this.par = BitConverter.ToUInt32(buf, headSize);
                index += 4;
                base.TailFromByte(buf, index);
            }
            catch (Exception ex) { }
        }
    }

    public class wsMessage_PeriodTime:wsMessage
    {
        public Int32 id;
        public byte[] Data;

        public override byte[] ToByte()
        {
            return this.ToByte(true);
        }

        /// <summary>
        /// Body is the 4-byte id followed by Data when Data is non-empty.
        /// </summary>
        public byte[] ToByte(bool autoSum)
        {
            var head = new List<byte>();

            head.AddRange(base.ToByte());
            head.AddRange(BitConverter.GetBytes(this.id));
            if (Data != null && Data.Length > 0)
            {
                head.AddRange(Data);
            }

            head.AddRange(base.TailToByte(head, true));

            return head.ToArray();

        }

        public override void FromByte(byte[] buf)
        {
            base.FromByte(buf);
            int index = headSize;
            id = BitConverter.ToInt32(buf, index); index += 4;

            // Data's length is Length minus 13 minus 6, so Length 26 gives 7 bytes. A result out
            // of range leaves Data unchanged.
            int Alt_len = head.Length - headSize - 6;
            if (Alt_len >= 0 && Alt_len <= buf.Length - index)
            {
                Data = new byte[Alt_len];
                Array.Copy(buf, index, Data, 0, Data.Length);
            }

            base.TailFromByte(buf, index);
        }
    }

    public class wsMessage_UploadProgress:wsMessage
    {
        public byte Percentage;
        public byte PercentageType;
        public Int32 FileID;

        public override byte[] ToByte()
        {
            return this.ToByte(true);
        }

        /// <summary>
        /// Body is Percentage, PercentageType and a 4-byte FileID, a 21-byte frame.
        /// </summary>
        public byte[] ToByte(bool autoSum = true)
        {
            var head = new List<byte>();

            head.AddRange(base.ToByte());

            head.Add(Percentage);
            head.Add(PercentageType);
            head.AddRange(BitConverter.GetBytes(this.FileID));
            head.AddRange(base.TailToByte(head, true));


            return head.ToArray();

        }

        public override void FromByte(byte[] buf)
        {
            base.FromByte(buf);

            int index = headSize;
            Percentage = buf[index]; index += 1;
            PercentageType = buf[index]; index += 1;
            FileID = BitConverter.ToInt32(buf, index); index += 4;
            base.TailFromByte(buf, index);

        }
    }

    public class wsMessage_MergePositionTest : wsMessage
    {
        public byte Type;   //Type关机，开机
        public Int32 id;   //设备ID
        public byte Value;   //值
        public Int16 Row;   //参数
        public Int16 Column;
        public byte Index; //下标

        public override byte[] ToByte()
        {
            return this.ToByte(true);
        }

        /// <summary>
        /// Body order is Type, id, Value, Column, then Row (the reverse of their declaration
        /// order), then Index, giving 26 bytes. There is no decoder override, so FromByte reads
        /// only the header.
        /// </summary>
        public byte[] ToByte(bool autoSum = true)
        {
            var head = new List<byte>();

            head.AddRange(base.ToByte());

            head.Add(Type);
            head.AddRange(BitConverter.GetBytes(this.id));
            head.Add(Value);

            head.AddRange(BitConverter.GetBytes(Column));
            head.AddRange(BitConverter.GetBytes(Row));

            head.Add(this.Index);

            head.AddRange(base.TailToByte(head, true));

            return head.ToArray();

        }
    }

    public class wsMessage_Wifi: wsMessage
    {
        public byte Count;
        public List<int> listID;
        public byte[] Para;

        public override byte[] ToByte()
        {
            return this.ToByte(true);
        }

        /// <summary>
        /// Writes the Count field, then each id in listID as 4 bytes, then Para. Count is written
        /// as stored, so it must equal listID's length for FromByte to separate the ids from Para.
        /// listID must be non-null, or the foreach throws.
        /// </summary>
        public byte[] ToByte(bool autoSum = true)
        {
            var head = new List<byte>();

            head.AddRange(base.ToByte());

            head.Add(Count);
            foreach (var item in this.listID)
            {
                head.AddRange(BitConverter.GetBytes(item));
            }

            if (Para != null && Para.Length > 0)
            {
                head.AddRange(Para);
            }

            head.AddRange(base.TailToByte(head, true));
            return head.ToArray();
        }

        public override void FromByte(byte[] buf)
        {
            base.FromByte(buf);

            int index = headSize;
            Count = buf[index]; index += 1;

            this.listID = new List<int>();
            for (int i = 0; i < Count; i++)
            {
                this.listID.Add(BitConverter.ToInt32(buf, index));
                index += 4;
            }

            // Para's length is what Length leaves after the 13 header bytes, 3 more, and 4 per id.
            // For example, Length 30 with Count 2 gives 30 - 13 - 3 - 8 = 6.
            int tmp = this.head.Length - this.headSize - 3 - Count * 4;
            if (tmp >= 0 && tmp <= buf.Length - index)
            {
                this.Para = new byte[tmp];
                Array.Copy(buf, index, this.Para, 0, this.Para.Length);
            }
            base.TailFromByte(buf, index);
        }
    }
}

namespace ZendeTix.Shared.Model.ws
{
    public class UploadProgress : wsMessage_UploadProgress
    {
        public byte Percentage1;
        public byte PercentageType1;
        public Int32 FileID1;

        /// <summary>
        /// Copies only the three progress fields from the decoded message; head and tail stay at
        /// the new instance's defaults.
        /// </summary>
        public UploadProgress(wsMessage_UploadProgress ds)
        {
            this.FileID = ds.FileID;
            this.Percentage = ds.Percentage;
            this.PercentageType = ds.PercentageType;
        }
    }

public static class wsConvert
    {
        private static readonly double BRIGHTNESS_COEFFICIENT = 0.06666667;

        /// <summary>
        /// Inputs 1-14 are scaled by about 1/15, so 15 and above map to about 1.0 while 14 maps to about 0.93.
        /// </summary>
        public static double BrightnessToValue(this byte Bright)
        {
            // Bright is a byte, so this branch is taken only for 0.
            if (Bright <= 0)
            {
                return 0;
            }
            else if (Bright >= 15)
            {
                return 15 * BRIGHTNESS_COEFFICIENT;
            }
            else
            {
                return Bright * BRIGHTNESS_COEFFICIENT;
            }
        }

        /// <summary>
        /// Clamps to 0-9 and rounds values in between with Math.Round's default round-half-to-even
        /// rule: 2.5 gives 2, 3.5 gives 4 and 8.6 gives 9.
        /// </summary>
        public static byte ValueToBrightness(double Value)
        {
            if (Value <= 0.0)
            {
                return 0;
            }
            else if (Value >= 9)
            {
                return 9;
            }
            else
            {
                return Convert.ToByte(Math.Round(Value, 0));
            }
        }
    }
}
