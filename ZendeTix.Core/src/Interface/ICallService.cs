/*
 * Calling contract for logging in with contact id, password, server IP, port and protocol type,
 * placing video or audio calls, reading login and call state, and a payment entry.
 */
using System;
namespace ZendeTix.Core.Interface
{
    public interface ICallService
    {
        void Login(string contactId, string strPwd, string strIp, string strPort, string strProType);

        void VideoCall(string contactId,int bandWidth);

        void AudioCall(string contactId);

        void LoginTeMobile(string contactId, string strPwd, string strIp, string strPort, string strProType);

        void LogoutTeMobile();

        /// <summary>
        /// Call type and start and end times come back through out parameters.
        /// </summary>
        bool GetCallState(out int type, out System.DateTime startTime, out System.DateTime endTime);
        void SetAutoAcceptNum(string strNum);

        int GetLoginState();

        void BackgroundService();

        int GetVideoCallState();

        void Pay(string token);
    }
}
