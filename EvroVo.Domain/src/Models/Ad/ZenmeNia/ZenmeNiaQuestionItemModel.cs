/*
 * Holds a question-and-answer ad item. Its two texts are trimmed, validated on every set against
 * required and byte-length bounds, and serialized under "question" and "answer".
 */
using EvroVo.Common.Validation;
using System.ComponentModel.DataAnnotations;
using EvroVo.Common.Utils;
using Newtonsoft.Json;

namespace EvroVo.Domain.Models.Ad.ZenmeNia
{
    /// <summary>
    /// 问答创意
    /// </summary>
    public class ZenmeNiaQuestionItemModel: ZenmeNiaItemModel
    {
        private string question;
        /// <summary>
        /// 问题
        /// </summary>
        [JsonProperty("question", Order = 1)]
        [Required(ErrorMessage="问题不能为空")]
        [MinByteLength(12,ErrorMessage="问题至少12字节")]
        [MaxByteLength(36,ErrorMessage="问题不能超过36字节")]
        public string Question
        {
            get { return question; }
            set
            {
                // Trimming happens before validation, so outer spaces never count toward the 12 to
                // 36 byte limits.
                value = CommonHelper.TrimSpace(value);
                SetProperty(ref question, value, "Question");
                ValidateProperty(value, "Question");
            }
        }

        private string answer;
        /// <summary>
        /// 答案
        /// </summary>
        [JsonProperty("answer", Order = 1)]
        [Required(ErrorMessage="答案不能为空")]
        [MinByteLength(60,ErrorMessage="答案至少60字节")]
        [MaxByteLength(100,ErrorMessage="答案不能超过100字节")]
        public string Answer
        {
            get { return answer; }
            set
            {
                // The same trim-then-validate order applies to the answer's 60 to 100 byte limits.
                value = CommonHelper.TrimSpace(value);
                SetProperty(ref answer, value, "Answer");
                ValidateProperty(value, "Answer");
            }
        }
        /// <summary>
        /// 复制自身
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Only the two texts are copied, and Device is not set on the copy. Both setters trim
            // and validate the new values again.
            return new ZenmeNiaQuestionItemModel()
            {
                Question = Question,
                Answer = Answer
            };
        }

    }
}
