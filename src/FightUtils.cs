/*
 * Parsing helpers for comma-separated key=value config strings and for reading typed values out of
 * the resulting dictionaries.
 */
using System.Collections.Generic;
using System.Linq;

namespace HotUpdateScripts
{
    static class FightUtils
    {
        public static Dictionary<string, string> StrToKV(string str)
        {
            Dictionary<string, string> kv = new Dictionary<string, string>();
            var arr = str.Split(',').ToArray();
            for (int i = 0; i < arr.Length; i++)
            {
                // A piece without exactly one '=' keeps its first part as the key and gets an
                // empty value: "a=1,b" maps a to 1 and b to an empty value, and "a=1=2" maps a to
                // an empty value. Repeated keys make Dictionary.Add throw.
                var param = arr[i].Split('=').ToArray();
                kv.Add(param[0],param.Length == 2 ? param[1] : string.Empty);
            }
            return kv;
        }
        
        public static bool TryGetInt(this Dictionary<string, string> pDict, string pKey, out int pResult)
        {
            if (pDict != null && pDict.TryGetValue(pKey, out var value))
            {
                if (int.TryParse(value, out int num))
                {
                    pResult = num;
                    return true;
                }
            }
            // A null dictionary, a missing key or unparsable text all yield false, with the result
            // set to 0.
            pResult = 0;
            return false;
        }
        
        public static bool TryGetFloat(this Dictionary<string, string> pDict, string pKey, out float pResult)
        {
            if (pDict != null && pDict.TryGetValue(pKey, out var value))
            {
                if (float.TryParse(value, out float num))
                {
                    pResult = num;
                    return true;
                }
            }
            pResult = 0;
            return false;
        }
    }
    
}
