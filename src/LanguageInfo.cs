/*
 * Holds one key/value text pair; both start as empty strings rather than null.
 */
using System;

namespace Lambda
{
    [Serializable]
    public class LanguageInfo
    {
        public string key;
        public string value;

        public LanguageInfo()
        {
            key = string.Empty;
            value = string.Empty;
        }
    }
}
