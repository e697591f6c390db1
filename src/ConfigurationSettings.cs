/*
 * Holds one static, process-wide map of setting names to string values, created empty when the
 * class first loads.
 */
using System;
using System.Collections.Generic;

namespace WinampRemote
{
    static class ConfigurationSettings
    {
        public static Dictionary<String, String> AppSettings
        {
            get
            {
                return _appSettings;
            }
        }

        static Dictionary<String, String> _appSettings = new Dictionary<string, string>();
    }
}
