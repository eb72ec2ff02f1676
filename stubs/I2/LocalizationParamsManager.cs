// Stand-in for I2 Localization's LocalizationParamsManager (namespace I2.Loc): the parameter values
// of one text object, put into its translation where it says {[NAME]}.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public class LocalizationParamsManager : MonoBehaviour
    {
        Dictionary<string, string> values;
        // The object whose values these are: a copy made by Instantiate shares the dictionary until
        // it sets a value of its own.
        int valuesOf;

        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
        {
            if (values == null || valuesOf != GetInstanceID())
            {
                values = values == null ? new Dictionary<string, string>() : new Dictionary<string, string>(values);
                valuesOf = GetInstanceID();
            }
            values[ParamName] = ParamValue;
            if (localize)
                foreach (Localize l in GetComponents<Localize>())
                    l.OnLocalize(true);
        }

        /// <summary>The text with each {[NAME]} that has a value replaced by it.</summary>
        internal string Apply(string text)
        {
            if (values == null || text.IndexOf("{[") < 0)
                return text;
            StringBuilder result = new StringBuilder();
            int at = 0;
            while (at < text.Length)
            {
                int open = text.IndexOf("{[", at);
                int close = open < 0 ? -1 : text.IndexOf("]}", open + 2);
                if (close < 0)
                    break;
                string value;
                result.Append(text, at, open - at);
                if (values.TryGetValue(text.Substring(open + 2, close - open - 2), out value) && value != null)
                    result.Append(value);
                else
                    result.Append(text, open, close + 2 - open);
                at = close + 2;
            }
            result.Append(text, at, text.Length - at);
            return result.ToString();
        }
    }
}
