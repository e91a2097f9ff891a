/*
 * Splits keyword entities by their comma-separated Tag text into bound and unbound sets, each
 * written as a JSON object keyed by AdSearchKeywordsID: bound ids map to their tag arrays, unbound
 * ids to empty arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NewLife;

namespace EvroVo.Domain.Models.Dto
{
    public class TagBindInput : IDto
    {
        public List<long> BindKIds { get; private set; }
        public string BindJson { get; set; }
        
        public List<long> UnBindKIds { get; private set; }
        public string UnBindJson { get; set; }
        public TagBindInput(List<object> list)
        {
            BindKIds = new List<long>();
            UnBindKIds = new List<long>();

            var sb = new StringBuilder("{");

            var isBind = false;
            foreach (dynamic entity in list)
            {
                // Reset per entity; an empty Tag, or one like ",," that splits to nothing, sends
                // the id to the unbind set.
                isBind = false;

                var tags = ((string)entity.Tag);
                if (!string.IsNullOrEmpty(tags))
                {
                    var tag = tags.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (tag != null && tag.Count() > 0)
                    {
                        sb.AppendFormat("\"{0}\":", entity.AdSearchKeywordsID);
                        sb.Append("[");
                        foreach (var t in tag)
                        {
                            sb.AppendFormat("\"{0}\",", t);
                        }
                        // Drops the comma after the last tag; the array is non-empty, so one
                        // exists.
                        sb.Remove(sb.Length - 1, 1);
                        sb.Append("],");

                        isBind = true;

                        BindKIds.Add(entity.AdSearchKeywordsID);
                    }
                }

                if (!isBind)
                {
                    UnBindKIds.Add(entity.AdSearchKeywordsID);
                }
            }


            // The buffer starts as "{", so a length of 1 means nothing was bound; otherwise the
            // trailing comma is cut. E.g. id 5 with Tag "a,,b" gives {"5":["a","b"]}.
            if (sb.Length > 1)
            {
                sb.Remove(sb.Length - 1, 1);
                sb.Append("}");
                BindJson = sb.ToString();
            }
            else
            {
                BindJson = null;
            }

            // Reuses the buffer; with no unbound ids UnBindJson stays null. Ids 7 and 9 give
            // {"7":[],"9":[]}.
            if (UnBindKIds.Count > 0)
            {
                sb.Clear();
                sb.Append("{");
                sb.Append(UnBindKIds.Join(",", (id) => {

                    return string.Format("\"{0}\":[]", id);
                }));
                sb.Append("}");
                UnBindJson = sb.ToString();
            }
        }
    }
}
