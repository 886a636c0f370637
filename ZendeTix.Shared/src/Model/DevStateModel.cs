/*
 * Turns a decoded device-status message into a display model for one device. The copy constructor
 * takes over the message fields and derives online, memory-full and open flags from them. The
 * bindable flag and colour properties send writes through the base class's Set helper, while
 * IsReceive, Online, MemoryFull, Index and OverTime are plain members.
 */
namespace ZendeTix.Shared.Model
{
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// 显示设备状态
    /// </summary>
    public class DevStateModel : wsMessage_DevStats
    {
        public bool IsReceive=false;
        private bool _isOnline;
        public bool IsOnline
        {
            get { return _isOnline; }
            set { Set(ref _isOnline, value); }
        }
        private bool _isOpen;

        public bool IsOpen
        {
            get { return _isOpen; }
            set { Set(ref _isOpen, value); }
        }
        private bool _isOpenIng;

        public bool IsOpenIng
        {
            get { return _isOpenIng; }
            set { Set(ref _isOpenIng, value); }
        }

        /// <summary>
        /// Starts gray; nothing in this class changes it.
        /// </summary>
        private Color _TextColor1 = Color.Gray;

        public Color TextColor1
        {
            get { return _TextColor1; }
            set { Set(ref _TextColor1, value); }
        }

        public byte Online { get; set; }

        public byte MemoryFull{ get; set; }

        public int Index { get; set; }

        public DateTime OverTime { get; set; }

        private DateTime _updateStateTime;

        public DateTime UpdateStateTime
        {
            get { return _updateStateTime; }
            set { Set(ref _updateStateTime, value); }
        }
        public DevStateModel()
        {
        }
        /// <summary>
        /// Copies type, parameter, control index, brightness, bad-light count, both ids, open and
        /// play state, and the tail bytes. The header, S, Speed, WifiSignal and Standby keep their
        /// defaults.
        /// </summary>
        public DevStateModel(wsMessage_DevStats ds)
        {
            this.Type = ds.Type;
            this.Parameter = ds.Parameter;
            this.ControlIndex = ds.ControlIndex;
            // Index starts equal to ControlIndex but is independent of it afterwards.
            this.Index = ds.ControlIndex;
            this.BadLight= ds.BadLight;
            this.Brightness= ds.Brightness;
            this.id= ds.id;
            this.FileID= ds.FileID;
            this.Open= ds.Open;
            this.PlayStats= ds.PlayStats;
            tail.Sum = ds.tail.Sum;
            tail.Tail = ds.tail.Tail;
            // Parameter 0xFF marks the device offline. Any other value, including 0xFE, counts as
            // online and sets Online to 0xFF and IsOnline to true.
            if (ds.Parameter == 0xFF)
            {
                Online = 0x00;
              this.IsOnline = false;
             }
            else
            {
                Online = 0xFF;
                this.IsOnline = true;
            }

            // 0xFE also sets MemoryFull to 1; for any other Parameter it keeps its default of 0.
            if (ds.Parameter == 0xFE)
            {
                MemoryFull = 1;
            }

            // The Open bit sets both IsOpen and IsOpenIng to the same value.
            if (ds.Open)
            {
                this.IsOpen = true;
                this.IsOpenIng = true;
            }
            else
            {
                this.IsOpen = false;
                this.IsOpenIng = false;
            }
        }
    }
}
