/*
 * Builds fresh ObservableRangeCollection lists of KeyValue pairs whose keys are the decimal
 * strings of consecutive codes starting at "0". The device-type list takes its text from
 * AppResources strings, and the other list takes its text from DT members passed through ObjToStr.
 * Each call creates and returns a new collection, so a caller that changes one list does not
 * affect lists returned to other callers.
 */
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Resx;

namespace ZendeTix.Shared.Model
{
    public class DictionaryData
    {
       
    }

    /// <summary>
    /// String pair used as list items; both properties can be set after construction.
    /// </summary>
    public class KeyValue
    {
        public KeyValue(string key, string value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Leaves Key and Value null until they are assigned.
        /// </summary>
        public KeyValue()
        {
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }

    #region 业务类型中文
    public class LogicCommon
    {
        public static string ZendeTix = "ZendeTix";

        /// <summary>
        /// 获取设备类型列表
        /// </summary>
        /// <returns></returns>
        public static ObservableRangeCollection<KeyValue> ListDeviceType()
        {
            // Three entries whose keys "0", "1" and "2" follow the same order as the ControlType
            // codes used by the log models.
            var collection = new ObservableRangeCollection<KeyValue>();
            collection.Add(new KeyValue("0", AppResources.Language_Device));
            collection.Add(new KeyValue("1", AppResources.Language_Splicing));
            collection.Add(new KeyValue("2", AppResources.Language_Clusters));
            return collection;
        }

        /// <summary>
        /// 文件使用类型
        /// </summary>
        /// <returns></returns>
        public static ObservableRangeCollection<KeyValue> ListType()
        {
            // Eleven entries: key "n" is paired with DT.Fn for n from 0 to 10, so keys and members
            // must stay in step if one is added or removed.
            var collection = new ObservableRangeCollection<KeyValue>();
            collection.Add(new KeyValue("0", DT.F0.ObjToStr()));
            collection.Add(new KeyValue("1", DT.F1.ObjToStr()));
            collection.Add(new KeyValue("2", DT.F2.ObjToStr()));
            collection.Add(new KeyValue("3", DT.F3.ObjToStr()));
            collection.Add(new KeyValue("4", DT.F4.ObjToStr()));
            collection.Add(new KeyValue("5", DT.F5.ObjToStr()));
            collection.Add(new KeyValue("6", DT.F6.ObjToStr()));
            collection.Add(new KeyValue("7", DT.F7.ObjToStr()));
            collection.Add(new KeyValue("8", DT.F8.ObjToStr()));
            collection.Add(new KeyValue("9", DT.F9.ObjToStr()));
            collection.Add(new KeyValue("10", DT.F10.ObjToStr()));
            return collection;
        }

    }
    #endregion
}
