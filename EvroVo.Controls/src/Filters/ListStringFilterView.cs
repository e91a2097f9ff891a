/*
 * Filters on a string reached through a property path that may index into lists, such as
 * "Items[1].Name". The Key is parsed into a property name, an index and the remaining path, and
 * the getter walks the item's properties and lists by reflection until no index remains. It then
 * returns the final property's value as text.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace EvroVo.Controls.Filters
{
    public class ListStringFilterView : StringFilterView
    {
        private Func<object, string> getter;
        protected override Func<object, string> Getter
        {
            get
            {
                if (getter == null)
                    getter = t =>
                    {
                        // Trace for Key "Items[1].Name": ParseKey gives ("Items", 1, "Name"), so
                        // values is the Items list. The loop takes values[1], then parses "Name"
                        // into ("Name", -1, null), which ends the loop. The method returns that
                        // element's Name as a string.
                        var result = ParseKey(Key);
                        var targetProp = result.Item1;
                        var index = result.Item2;
                        var nextProp = result.Item3;

                        propertyInfo = innerFilterPresenter.GetItemPropertyInfo(targetProp);

                        var values = ((PropertyDescriptor)propertyInfo.Descriptor).GetValue(t) as IList;
                        object value = null;
                        while (index >= 0)
                        {
                            // An out-of-range index or a non-list property yields null instead of
                            // an exception.
                            if (values == null || index >= values.Count)
                                return null;

                            value = values[index];

                            result = ParseKey(nextProp);
                            targetProp = result.Item1;
                            index = result.Item2;
                            nextProp = result.Item3;

                            values = value.GetType().GetProperty(targetProp).GetValue(value) as IList;
                        }

                        return value.GetType().GetProperty(targetProp).GetValue(value)?.ToString();
                    };

                return getter;
            }
        }

        protected Tuple<string, int, string> ParseKey(string key)
        {
            string targetProp = null;
            int index = 0;
            string nextProp = null;
            // A key without '[' is a plain property name; index -1 signals that no list step
            // follows.
            if (key.IndexOf('[') < 0)
            {
                targetProp = key;
                index = -1;
                nextProp = null;
            }
            else
            {
                targetProp = key.Substring(0, key.IndexOf('['));
                // The index is the text between the first '[' and first ']', parsed with
                // int.Parse, so a non-numeric index throws FormatException.
                index = int.Parse(key.Substring(key.IndexOf('[') + 1, key.IndexOf(']') - key.IndexOf('[') - 1));
                // The remaining path is everything after the first '.'; with no '.' (or one at
                // position 0) nothing follows.
                nextProp = key.IndexOf('.') > 0 ? key.Substring(key.IndexOf('.') + 1) : null;
            }
            return new Tuple<string, int, string>(targetProp, index, nextProp);
        }
    }
}
