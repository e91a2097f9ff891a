/*
 * Collects item counts and stage timings for one material download run and reports them three
 * ways: a readable multi-line summary, a JSON string, and a flat dictionary of named values. The
 * caller sets each stage's timing. TotalElapse is derived on every read as the sum of the eight
 * stage spans, so it never needs updating separately. A Stopwatch field is available for timing
 * stages and is kept out of the JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace EvroVo.Domain.Models {
    public class MaterialDownloadWatcker {
        /// <summary>
        /// Per-kind item counts, each starting at zero; serialized nested under download_material.
        /// </summary>
        public class MaterialAmount {
            [JsonProperty("plan_amount")]
            public long PlanAmount { get; set; } = 0;
            [JsonProperty("group_amount")]
            public long GroupAmount { get; set; } = 0;
            [JsonProperty("picture_amount")]
            public long PictureAmount { get; set; } = 0;
            [JsonProperty("keyword_amount")]
            public long KeywordAmount { get; set; } = 0;
            [JsonProperty("idea_amount")]
            public long IdeaAmount { get; set; } = 0;
            [JsonProperty("zenmenia_amount")]
            public long ZenmeniaAmount { get; set; } = 0;
        }
        [JsonProperty("download_material")]
        public MaterialAmount DownLoadMaterialAmount { get; set; } = new MaterialAmount();
              
        /// <summary>
        /// Has no JsonProperty attribute, so Newtonsoft writes it under its own property name.
        /// </summary>
        public DateTime BeginTime { get; set; }

        [JsonProperty("is_onlynly_update_status")]
        public bool IsOnlyUpdateStatus { get; set; } = false;

        /// <summary>
        /// Computed on each read and never stored. Newtonsoft serializes getter-only properties, so
        /// the sum appears in the JSON even though nothing assigns it. Example: update 2 s,
        /// wait-to-run 10 s, processing 30 s, download 5 s and the other four stages 0 gives
        /// 00:00:47.
        /// </summary>
        [JsonProperty("total_elapse")]
        public TimeSpan TotalElapse => 
            UpdateAccountInfoElapse + WaitServerTaskToRunElapse + WaitServerTaskProcessElapse +
            DownloadElapse + DecompressElapse + ImportMaterialElapse + ClearOldMaterialElapse + RemoveDownloadFileAndUpdateUIElapse;

        [JsonProperty("update_account_elapse")]
        public TimeSpan UpdateAccountInfoElapse { get; set; }

        [JsonProperty("download_taskid")]
        public long TaskId { get; set; }
        [JsonProperty("wait_server_tasktorun_elapse")]
        public TimeSpan WaitServerTaskToRunElapse { get; set; }

        [JsonProperty("wait_server_task_process_elapse")]
        public TimeSpan WaitServerTaskProcessElapse { get; set; }

        [JsonProperty("download_elapse")]
        public TimeSpan DownloadElapse { get; set; }

        [JsonProperty("decompress_elapse")]
        public TimeSpan DecompressElapse { get; set; }

        [JsonProperty("clear_old_elapse")]
        public TimeSpan ClearOldMaterialElapse { get; set; }

        [JsonProperty("import_material_elapse")]
        public TimeSpan ImportMaterialElapse { get; set; }

        [JsonProperty("remove_downloadfile_and_update_ui_elapse")]
        public TimeSpan RemoveDownloadFileAndUpdateUIElapse { get; set; }

        /// <summary>
        /// Ignored by the serializer; this class never starts or reads it itself.
        /// </summary>
        [JsonIgnore]
        public Stopwatch StopWatch= new Stopwatch();

        /// <summary>
        /// Serializing calls Summary(), so the JSON carries the same text Summary would return at
        /// that moment.
        /// </summary>
        [JsonProperty("summary")]
        public string SummaryInfo => Summary();

        /// <summary>
        /// Builds one headline line with all counts, the status-only marker when IsOnlyUpdateStatus
        /// is true, and the total. It then adds one line per stage in pipeline order, each using
        /// TimeSpan's default format, such as 00:00:47.
        /// </summary>
        public string Summary() {
            StringBuilder sBuilder = new StringBuilder();
            sBuilder.AppendLine($"下载的物料数据量: 计划：{ DownLoadMaterialAmount.PlanAmount},推广组：{ DownLoadMaterialAmount.GroupAmount} ,关键词：{ DownLoadMaterialAmount.KeywordAmount},创意：{ DownLoadMaterialAmount.IdeaAmount},凤舞：{ DownLoadMaterialAmount.ZenmeniaAmount}，,配图：{DownLoadMaterialAmount.PictureAmount}, {(IsOnlyUpdateStatus?"更新状态和质量度":"")}共耗时:{ TotalElapse}");
            sBuilder.AppendLine("更新账户信息:" + UpdateAccountInfoElapse.ToString());
            sBuilder.AppendLine("等待服务器任务开始处理:" + WaitServerTaskToRunElapse.ToString());
            sBuilder.AppendLine("等待服务器任务处理:" + WaitServerTaskProcessElapse.ToString());
            sBuilder.AppendLine("下载物料数据文件:" + DownloadElapse.ToString());
            sBuilder.AppendLine("解压数据文件:" + DecompressElapse.ToString());
            sBuilder.AppendLine("清除历史物料:" + ClearOldMaterialElapse.ToString());
            sBuilder.AppendLine("导入物料:" + ImportMaterialElapse.ToString());
            sBuilder.AppendLine("删除下载文件并更新UI:" + RemoveDownloadFileAndUpdateUIElapse.ToString());
            return sBuilder.ToString();
        }

        /// <summary>
        /// Uses default serializer settings; the output includes the computed TotalElapse and
        /// SummaryInfo alongside the stored values.
        /// </summary>
        public string ToJson() {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Flattens the run into named values: counts as longs, the status flag as 1 or 0, and
        /// every duration as whole seconds via Math.Round, which by default rounds halves to even
        /// (2.5 s becomes 2). The total is rounded on its own, so rounded parts need not add up to
        /// it: 1.4 s + 1.4 s gives 1 + 1, but the 2.8 s total gives 3. The slash in the BeginTime
        /// format becomes the current culture's date separator.
        /// </summary>
        public Dictionary<string,object> ToPropertityMap() {
            return new Dictionary<string, object> {
                ["用户ID"] = Global.CurrentUser.UserId,

                ["计划数量"] = DownLoadMaterialAmount.PlanAmount,
                ["推广组数量"] = DownLoadMaterialAmount.GroupAmount,
                ["创意配图图片数量"] = DownLoadMaterialAmount.PictureAmount,
                ["关键词数量"] = DownLoadMaterialAmount.KeywordAmount,
                ["创意数量"] = DownLoadMaterialAmount.IdeaAmount,
                ["凤舞数量"] = DownLoadMaterialAmount.ZenmeniaAmount,
                ["总物料量"] = DownLoadMaterialAmount.PlanAmount + DownLoadMaterialAmount.GroupAmount + DownLoadMaterialAmount.PictureAmount +
                    DownLoadMaterialAmount.KeywordAmount + DownLoadMaterialAmount.IdeaAmount + DownLoadMaterialAmount.ZenmeniaAmount,
                ["只更新状态质量度"] = IsOnlyUpdateStatus?1:0,
                ["更新账户信息耗时"] = (int)Math.Round(UpdateAccountInfoElapse.TotalSeconds),

                ["批量下载任务ID"] = TaskId,
                ["后台任务等待耗时"] = (int)Math.Round(WaitServerTaskToRunElapse.TotalSeconds),
                ["后台任务处理耗时"] = (int)Math.Round(WaitServerTaskProcessElapse.TotalSeconds),
                ["下载耗时"] = (int)Math.Round(DownloadElapse.TotalSeconds),
                ["解压耗时"] = (int)Math.Round(DecompressElapse.TotalSeconds),
                ["删除旧物料数据耗时"] = (int)Math.Round(ClearOldMaterialElapse.TotalSeconds),
                ["导入物料数据耗时"] = (int)Math.Round(ImportMaterialElapse.TotalSeconds),
                ["删除下载文件以及更新UI耗时"] = (int)Math.Round(RemoveDownloadFileAndUpdateUIElapse.TotalSeconds),
                ["总耗时"] = (int)Math.Round(TotalElapse.TotalSeconds),

                ["开始时间"] = BeginTime.ToString("yyyy/MM/dd HH:mm:ss"),
            };
        }
    }
}
