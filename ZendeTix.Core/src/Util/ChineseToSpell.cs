/*
 * Holds the class's shared static state: a string field and a char-to-string dictionary.
 */
using System.Collections.Generic;

namespace ZendeTix.Core.Util
{
    public static partial class ChineseToSpell
    {

        static string _py = "";
        /// <summary>
        /// Starts null, so any lookup before it is assigned throws NullReferenceException.
        /// </summary>
        static Dictionary<char, string> _dic = null;
    }
}
