/*
 * Parses incoming message buffers and republishes device status reports through the Xamarin.Forms
 * MessagingCenter, using one lazily created shared instance.
 */
using System;
using ZendeTix.Shared.Model;
using Xamarin.Forms;

namespace ZendeTix.Shared.Services
{
    public class wsReceive
    {
        public static wsReceive receive = null;
        private wsReceive()
        {

        }
        public static wsReceive Instance()
        {
            if (receive == null)
            {
                receive = new wsReceive();
            }
            return receive;
        }
        public void DataReceived(Object sender, byte[] buf)
        {
            try
            {
                // The bytes are first read as a generic message only to get the command, then read
                // again by the matching typed message.
                wsMessage head = new wsMessage();
                head.FromByte(buf);
                switch (head.head.cmd)
                {
                    case eMsgCmd.wsLogin:
                        break;
                    case eMsgCmd.wsDevStats:
                        wsMessage_DevStats msg_stats = new wsMessage_DevStats();
                        msg_stats.FromByte(buf);
                        DevStateModel model = new DevStateModel(msg_stats);
                        // Each relayed status is marked Online 255 before DevStats subscribers
                        // receive it, and any parse error is swallowed.
                        model.Online = 255;
                        MessagingCenter.Send(this, "DevStats", model);
                        break;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
