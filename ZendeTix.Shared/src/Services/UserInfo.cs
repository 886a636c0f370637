/*
 * Reads, saves and deletes the stored login record through StorageExpert. The storage key is
 * LogicCommon.ZendeTix joined with the configured service host group name, so each host group
 * keeps its own record. The vibration and speech accessors answer from whether that record exists,
 * and their setters save it back unchanged.
 */
using ZendeTix.Core;
using ZendeTix.Core.Common;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Model;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Model;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;


namespace ZendeTix.Shared.Services
{
    public class UserInfo
    {
        StorageExpert storage;

        public UserInfo()
        {
            storage = new StorageExpert();
        }

        public Login GetLoginInfo()
        {
            try
            {
                // Failures are sent to App Center with Class and Command properties, and the
                // method then returns null, the same result as when no login is stored.
                return storage.GetLoginInfo(LogicCommon.ZendeTix + ConvertHelper.ObjToStr(Constants.ServiceHostGroupName));
            }
            catch (Exception ex)
            {
                Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                keyValuePairs.Add("Class", "UserInfo");
                keyValuePairs.Add("Command", "GetLoginInfo");
                Crashes.TrackError(ex, keyValuePairs);
            }
            return null;
        }

        public bool SetLoginInfo(Login loginInfo)
        {
            try
            {
                // Any exception is swallowed and reported as false.
                return storage.SaveLoginInfo(loginInfo);
            }
            catch { }
            return false;
        }
        /// <summary>
        /// 获取震动开关
        /// </summary>
        /// <returns></returns>
        public bool ActivateVibration()
        {
            // Returns false when a login record is found, and true when none is found or reading
            // it fails. ActivateSpeech behaves the same way.
            try
            {
                if (StringHelper.IsNotNullOrEmpty(GetLoginInfo()))
                {
                    return false;
                }
            }
            catch { }
            return true;
        }
        /// <summary>
        /// 获取语音开关
        /// </summary>
        /// <returns></returns>
        public bool ActivateSpeech()
        {
            try
            {
                if (StringHelper.IsNotNullOrEmpty(GetLoginInfo()))
                {
                    return false;
                }
            }
            catch { }
            return true;
        }
        /// <summary>
        /// 设置震动开关
        /// </summary>
        /// <returns></returns>
        public bool SetActivateVibration(bool bValue)
        {
            // Reads the current record and saves it back as it is when present. The result is true
            // in every case, and SetActivateSpeech does the same.
            try
            {
                Login login = GetLoginInfo();
                if (StringHelper.IsNotNullOrEmpty(login))
                {
                    SetLoginInfo(login);
                }
            }
            catch { }
            return true;
        }
        /// <summary>
        /// 设置语音开关
        /// </summary>
        /// <returns></returns>
        public bool SetActivateSpeech(bool bValue)
        {
            try
            {
                Login login = GetLoginInfo();
                if (StringHelper.IsNotNullOrEmpty(login))
                {
                    SetLoginInfo(login);
                }
            }
            catch { }
            return true;
        }

        public bool Delete()
        {
            try
            {
                // Removes the record under the same key that GetLoginInfo reads, returning false
                // if storage throws.
                return storage.Delete(LogicCommon.ZendeTix + ConvertHelper.ObjToStr(Constants.ServiceHostGroupName));
            }
            catch { }
            return false;
        }
    }

}
