/*
 * Holds the pictures bound to one creative as a plain list, plus an event that subscribers rely on
 * for refresh. List changes do not raise it, so callers must raise it after changing the contents.
 * A static helper folds the review states of non-deleted pictures into a bit code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 创意图片绑定
    /// </summary>
    public class AdPictureGroupBindDataSourceModel : List<AdPictureModel>
    {
        public AdPictureGroupBindDataSourceModel() : base()
        {

        }

        /// <summary>
        /// 创意的图片变化事件
        /// </summary>
        public event EventHandler PictureBindingChanged;
        /// <summary>
        /// 触发创意图片的变化
        /// </summary>
        public virtual void RaisePictureBindingChanged()
        {
            PictureBindingChanged?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// 获取绑定的图片状态(按位组合)
        /// 1 生效中
        /// 2 待审核
        /// 4 审核拒绝
        /// 8 修改待审核
        /// 16 待上传
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static int GetPicStatuesCode(IEnumerable<AdPictureModel> items)
        {
            // A null or empty sequence returns 0, the same value as a list holding only deleted
            // pictures or unlisted states.
            var code = 0;
            if (items == null || items.Count() == 0)
                return code;

            foreach (var item in items)
            {
                if (item.Status != PicState.Delete)
                {
                    // Each status sets one bit, so the result records which states occur, not how
                    // many. For example, one Effective and two AuditReject pictures give 1 | 4 =
                    // 5.
                    switch (item.AuditStatus)
                    {
                        case PicAuditStatus.Effective:
                            code = code | 1;
                            break;
                        case PicAuditStatus.ReadyAudit:
                            code = code | 2;
                            break;
                        case PicAuditStatus.AuditReject:
                            code = code | 4;
                            break;
                        case PicAuditStatus.ModifyWaitToAudit:
                            code = code | 8;
                            break;
                        case PicAuditStatus.WaitToUplaod:
                            code = code | 16;
                            break;
                        default:
                            break;
                    }
                }
            }

            return code;
        }
    }
}
