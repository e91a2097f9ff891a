/*
 * Paged list of keyword packages: a total, plus entries with package ID, title, creation time,
 * keyword count and two volume totals. It has no logic.
 */
using EvroVo.Common;
using System;
using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto.Keywords
{
    public class KeywordsPkgDto : IDto
    {
        public int Total { get; set; }

        public List<KeywordsPackage> List { get; set; }
    }

    public class KeywordsPackage : IDto
    {
        public long Pid { get; set; }

        public string Title { get; set; }

        public DateTime CreateTime { get; set; }

        public long Count { get; set; }

        public long Pv { get; set; }

        public long Mpv { get; set; }
    }
}
