/*
 * Defines the JSON request and response shapes for ZenmeNia items. ZenmeNiaAddInput.FromEntity
 * copies a whole AdZenmeNia for creation. ZenmeNiaUpdateInput.FromEntity sets Title, Status and
 * Data only when they differ from their Backup copies, and relies on the null-ignore settings of
 * ZenmeNiaInput to drop unchanged fields. The response types read the success and failures lists
 * back into these input shapes. Each ZenmeNiaFailure adds a code and a message to the fields of
 * the item that failed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp.Deserializers;
using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto
{
    public class ZenmeNiaUpdateOutput : IDto
    {
        /// <summary>
        /// 修改成功的创意id列表
        /// </summary>
        [JsonProperty("success")]
        public List<ZenmeNiaUpdateInput> Success { get; set; }
        /// <summary>
        /// 修改失败的创意Id列表
        /// </summary>
        [JsonProperty("failures")]
        public List<ZenmeNiaFailure> Failures { get; set; }
    }
    /// <summary>
    /// Inherits every add-input field, so a failure entry can carry the submitted item alongside
    /// Code and Message. GetErrorMsg passes both to Failure.GetErrorMsg.
    /// </summary>
    public class ZenmeNiaFailure : ZenmeNiaAddInput
    {
        public int Code { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// 获取错误码对应的描述
        /// </summary>
        /// <returns></returns>
        public string GetErrorMsg()
        {
            return Failure.GetErrorMsg(this.Code, this.Message);
        }
    }
    public class ZenmeNiaUpdateInput : ZenmeNiaInput
    {
        public static List<ZenmeNiaUpdateInput> FromEntitys(List<AdZenmeNia> list)
        {
            List<ZenmeNiaUpdateInput> dtolist = new List<ZenmeNiaUpdateInput>();
            for (int i = 0; i < list.Count; i++)
            {
                ZenmeNiaUpdateInput dto;
                dto = FromEntity(list[i]);
                dtolist.Add(dto);
            }
            return dtolist;
        }
        /// <summary>
        /// ID and AdType are always set. When Data differs as text from its Backup, it is wrapped
        /// in JRaw, so the stored string is written into the JSON as it stands rather than as a
        /// quoted string; it must therefore already be valid JSON.
        /// </summary>
        public static ZenmeNiaUpdateInput FromEntity(AdZenmeNia entity)
        {
            var dto = new ZenmeNiaUpdateInput();

            dto.ID = entity.AdZenmeNiaID;
            if (entity.Title != entity.TitleBackup)
            {
                dto.Title = entity.Title;
            }
            if (entity.Status != entity.StatusBackup)
            {
                dto.Status = entity.Status;
            }
            if (entity.Data != entity.DataBackup)
            {
                dto.Data = new JRaw(entity.Data);
            }
            if (dto.Title == null && dto.Status == null && entity.Data == null)
            {
                dto.Data = new JRaw(entity.Data);
            }


            dto.AdType = entity.AdType;

            return dto;
        }
    }
    /// <summary>
    /// ID is left out of the JSON when it is 0, and Title, Data and Status when they are null.
    /// AdType is always written. Title is serialized under the key "Title" with a capital T.
    /// </summary>
    public class ZenmeNiaInput : IDto
    {
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long ID { get; set; }
        [JsonProperty("ad_type"), DeserializeAs(Name = "ad_type")]
        public int AdType { get; set; }
        [JsonProperty("Title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }
        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public JRaw Data { get; set; }
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public int? Status { get; set; }
    }
    public class ZenmeNiaAddInput : ZenmeNiaInput
    {
        /// <summary>
        /// 推广组id
        /// </summary>
        [JsonProperty("group_id"), DeserializeAs(Name = "group_id")]
        public long AdGroupID { get; set; }

        [JsonProperty("device_type"), DeserializeAs(Name = "device_type")]
        public int Device { get; set; }

        public static List<ZenmeNiaAddInput> FromEntitys(List<AdZenmeNia> list)
        {
            List<ZenmeNiaAddInput> dtolist = new List<ZenmeNiaAddInput>();
            for (int i = 0; i < list.Count; i++)
            {
                var dto = FromEntity(list[i]);

                dtolist.Add(dto);
            }
            return dtolist;
        }

        /// <summary>
        /// Data is always wrapped in JRaw, so entity.Data is sent as raw JSON text. ID stays 0 and
        /// is therefore left out of the add request.
        /// </summary>
        public static ZenmeNiaAddInput FromEntity(AdZenmeNia entity)
        {
            var dto = new ZenmeNiaAddInput()
            {
                Title = entity.Title,
                AdGroupID = entity.AdGroupID,
                Device = entity.Device,
                AdType = entity.AdType,
                Status = entity.Status,

                Data = new JRaw(entity.Data)
            };

            return dto;
        }
    }

    public class ZenmeNiaAddOutput : IDto
    {
        /// <summary>
        /// 成功的凤巢广告创意id列表
        /// </summary>
        [JsonProperty("success")]
        public List<ZenmeNiaAddInput> Success { get; set; }
        /// <summary>
        /// 失败的凤巢广告创意Id列表
        /// </summary>
        [JsonProperty("failures")]
        public List<ZenmeNiaFailure> Failures { get; set; }
    }

}
