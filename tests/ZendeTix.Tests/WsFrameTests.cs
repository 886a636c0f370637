/*
 * Checks the byte layout of device WebSocket frames in both directions. A control message is
 * serialized by ToByte, and a device state frame is built by hand, parsed by FromByte and turned
 * into a DevStateModel. Both frames start with 0xFA 0xF0 and carry their total length as a ushort,
 * in BitConverter byte order, at offset 2. Both end with an XOR checksum of all earlier bytes
 * followed by 0xFE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZendeTix.Shared.Model;

namespace ZendeTix.Tests
{
    /// <summary>
    /// The device WebSocket's frames: every control the app sends and every state it shows go
    /// through them.
    /// </summary>
    public class WsFrameTests
    {
        [Fact]
        public void ControlFrameIsFramedAndSummed()
        {
            var msg = new wsMessage_Control { Type = 0, id = 9, Value = (byte)eControl.PlayFile, Para = 42, Index = 3 };
            msg.head.cmd = eMsgCmd.wsDevControl;
            msg.head.sourceid = 5;
            msg.head.destid = 9;
            // Length is set from a first serialization, so the second one carries its own size of
            // 26 in the header.
            msg.head.Length = Convert.ToUInt16(msg.ToByte(true).Length);
            var bytes = msg.ToByte(true);

            Assert.Equal(26, bytes.Length);
            Assert.Equal(new byte[] { 0xFA, 0xF0 }, bytes.Take(2));
            Assert.Equal(26, BitConverter.ToUInt16(bytes, 2));
            Assert.Equal(46, bytes[4]);
            // id sits at offset 14 and Para at offset 19, each as a 4-byte integer.
            Assert.Equal(9, BitConverter.ToInt32(bytes, 14));
            Assert.Equal(42, BitConverter.ToInt32(bytes, 19));
            // The checksum byte equals the XOR of every byte before it.
            Assert.Equal(bytes.Take(bytes.Length - 2).Aggregate((byte)0, (x, b) => (byte)(x ^ b)), bytes[bytes.Length - 2]);
            Assert.Equal(0xFE, bytes[bytes.Length - 1]);
        }

        [Fact]
        public void StateFrameGivesTheDeviceState()
        {
            var frame = new List<byte> { 0xFA, 0xF0 };
            // The full frame is 41 bytes: 13 header bytes (2+2+1+4+4), 26 body bytes up to the end
            // of the zero padding, then the checksum and 0xFE.
            frame.AddRange(BitConverter.GetBytes((ushort)41));
            frame.Add(26);
            frame.AddRange(BitConverter.GetBytes(0));
            frame.AddRange(BitConverter.GetBytes(5));
            frame.Add(2);                                  // Type: group
            frame.AddRange(BitConverter.GetBytes(9));      // id
            frame.Add(0x91);                               // open, brightness 9
            frame.Add(0);                                  // S
            frame.Add(0xFE);                               // memory full
            frame.Add(7);                                  // control index
            frame.AddRange(BitConverter.GetBytes(42));     // playing file
            frame.AddRange(new byte[13]);                  // speed, Wi-Fi signal, standby, bad light
            // The checksum covers the 39 bytes so far and is added before 0xFE.
            frame.Add(frame.Aggregate((byte)0, (x, b) => (byte)(x ^ b)));
            frame.Add(0xFE);
            var stats = new wsMessage_DevStats();
            stats.FromByte(frame.ToArray());

            var state = new DevStateModel(stats);
            Assert.Equal(2, state.Type);
            Assert.Equal(9, state.id);
            Assert.True(state.IsOpen);
            Assert.Equal(9, state.Brightness);
            Assert.True(state.IsOnline);
            Assert.Equal(1, state.MemoryFull);
            Assert.Equal(7, state.Index);
            Assert.Equal(42, state.FileID);
        }
    }
}
