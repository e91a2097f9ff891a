/*
 * Payload types for material change notifications: MaterialItemsSourceChangedParameter bundles a
 * notify type, a skip flag and a sequence of MaterialUpdateModel entries, each describing one
 * changed item by its operation, IDs, carried tag and modified fields. MaterialUpdateModel keeps
 * its three IDs in an owned MaterialIdModel instance, so its MaterialID, DirectParentID and
 * UpperParentID properties read and write that inner object, and MaterialIdModel exposes that same
 * instance, so a change made through either path is seen by both.
 */
namespace EvroVo.Domain.Events
{
    using System.Collections.Generic;
    using EvroVo.Domain.Models;

    public class MaterialItemsSourceChangedParameter
    {
        /// <summary>
        /// 是否跳过当前组件引用源
        /// </summary>
        public bool SkipBySource { get; set; }

        private MaterialNotifyType _materialType;

        /// <summary>
        /// The setter is private, so only the three-argument constructor assigns a value.
        /// </summary>
        public MaterialNotifyType MaterialType { get => _materialType; private set => _materialType = value; }

        private IEnumerable<MaterialUpdateModel> _materialUpdateModels;
        public IEnumerable<MaterialUpdateModel> MaterialUpdateModels { get => _materialUpdateModels; private set => _materialUpdateModels = value; }

        /// <summary>
        /// skipBySource defaults to false; the update sequence is stored by reference as given,
        /// with no copy or null check.
        /// </summary>
        public MaterialItemsSourceChangedParameter(MaterialNotifyType materialType, IEnumerable<MaterialUpdateModel> materialUpdateModels, bool skipBySource = false)
        {
            this.SkipBySource = skipBySource;
            this.MaterialType = materialType;
            this.MaterialUpdateModels = materialUpdateModels;
        }

        /// <summary>
        /// Leaves MaterialType at its default enum value and MaterialUpdateModels null;
        /// SkipBySource can still be set because its setter is public.
        /// </summary>
        public MaterialItemsSourceChangedParameter() { }
    }

    public class MaterialUpdateModel
    {
        public MaterialNotifyType MaterialType { get; set; }

        public MaterialOperateType MaterialOperate;

        /// <summary>
        /// Created once per instance and never replaced in this class, so the ID properties below
        /// and MaterialIdModel always refer to the same object.
        /// </summary>
        MaterialIdModel _MaterialIdModel = new MaterialIdModel();

        public MaterialIdModel MaterialIdModel => _MaterialIdModel;

        /// <summary>
        /// 素材Id
        /// </summary>
        public long MaterialID { get => _MaterialIdModel.MaterialID; set => _MaterialIdModel.MaterialID = value; }

        /// <summary>
        /// 直接父级ID
        /// 当MaterialType为MaterialNotifyType.Keyword或MaterialNotifyType.Group或MaterialNotifyType.Advert或MaterialNotifyType.FengWu时，需要填充
        /// </summary>
        public long DirectParentID { get => _MaterialIdModel.DirectParentID; set => _MaterialIdModel.DirectParentID = value; }

        /// <summary>
        /// 上级父级ID
        /// 当MaterialType为MaterialNotifyType.Keyword或MaterialNotifyType.Group或MaterialNotifyType.Advert或MaterialNotifyType.FengWu时，需要填充
        /// </summary>
        public long UpperParentID { get => _MaterialIdModel.UpperParentID; set => _MaterialIdModel.UpperParentID = value; }

        /// <summary>
        /// 携带数据
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 是否修改子项（当修改Plan时，该字段指Group是否修改；当修改Group时，该字段指Keyword和Advert和FengWu是否修改。）
        /// </summary>
        public bool IsModifySubItems { get; set; }

        /// <summary>
        /// 尝试修改的字段
        /// </summary>
        public Dictionary<AdModelField, object> ModifiedFileds { get; set; }

        /// <summary>
        /// Leaves all three IDs at 0, and Tag and ModifiedFileds null.
        /// </summary>
        public MaterialUpdateModel() { }

        /// <summary>
        /// The parent IDs default to 0. Keyword, Group, Advert and ZenmeNia updates should pass both
        /// parents, and other types may leave them at 0.
        /// </summary>
        public MaterialUpdateModel(MaterialNotifyType materialType, MaterialOperateType materialOperate, long materialID,
            bool isModifySubItems = false, long directParentID = 0, long upperParentID = 0, object tag = null)
        {
            MaterialType = materialType;
            MaterialOperate = materialOperate;
            // This and the two parent-ID assignments below write into the shared MaterialIdModel
            // rather than into fields of this class.
            MaterialID = materialID;
            IsModifySubItems = isModifySubItems;
            // For example, passing directParentID 12 makes MaterialIdModel.DirectParentID read 12
            // as well.
            DirectParentID = directParentID;
            UpperParentID = upperParentID;
            Tag = tag;
        }
    }

    /// <summary>
    /// Plain holder of the three IDs; MaterialUpdateModel wraps one instance and forwards its ID
    /// properties to it.
    /// </summary>
    public class MaterialIdModel
    {
        /// <summary>
        /// 素材Id
        /// </summary>
        public long MaterialID { get; set; }

        /// <summary>
        /// 直接父级ID
        /// 当MaterialType为MaterialNotifyType.Keyword或MaterialNotifyType.Group或MaterialNotifyType.Advert或MaterialNotifyType.FengWu时，需要填充
        /// </summary>
        public long DirectParentID { get; set; }

        /// <summary>
        /// 上级父级ID
        /// 当MaterialType为MaterialNotifyType.Keyword或MaterialNotifyType.Group或MaterialNotifyType.Advert或MaterialNotifyType.FengWu时，需要填充
        /// </summary>
        public long UpperParentID { get; set; }
    }
}
