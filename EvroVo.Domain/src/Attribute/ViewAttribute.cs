/*
 * Defines three attribute types that only carry metadata and share no state.
 * ApplyTargetFieldAttribute marks fields with a dotted target path, a scope string and a scope
 * item type. ItemIndexAttribute puts an integer index on any target. RestApiAttribute marks
 * methods with an authorization flag and an encrypted-transfer flag. The only behaviour is
 * GetScopePathSegments, which splits the target path.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace EvroVo.Domain.Attribute
{
    /// <summary>
    /// 指示绑定路径
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ApplyTargetFieldAttribute : System.Attribute
    {
        private string targetField;

        /// <summary>
        /// 绑定的类型
        /// </summary>
        public string TargetField
        {
            get { return targetField; }
            set { targetField = value; }
        }

        private string targertScope;

        /// <summary>
        /// 指定范围和字段：字段获取的已文件路径
        /// </summary>
        public string TargertScope
        {
            get { return targertScope; }
            set { targertScope = value; }
        }

        /// <summary>
        /// 范围的类型
        /// </summary>
        public Type TargertScopeItemType
        {
            get;set;
        }

        public ApplyTargetFieldAttribute()
        {
        }

        /// <summary>
        /// Splits TargetField, not TargertScope, on dots: "A.B.C" gives ["A","B","C"]. A null or
        /// empty path gives an empty array, so callers can loop over the result without a null
        /// check.
        /// </summary>
        public string [] GetScopePathSegments()
        {
            if (!string.IsNullOrEmpty(this.TargetField))
            {
                return TargetField.Split('.');
            }

            return new string [0];
        }

        /// <summary>
        /// Every parameter here is optional. Even so, a bare [ApplyTargetField] binds to the
        /// parameterless constructor, because C# prefers the overload that needs no default values
        /// filled in.
        /// </summary>
        public ApplyTargetFieldAttribute(string targetField=null,string targertScope =null,Type scopeType= null)
        {
            this.TargetField = targetField;
            this.TargertScope = targertScope;
            this.TargertScopeItemType = scopeType;
        }

        /// <summary>
        /// Leaves TargertScope null. A string and a Type passed positionally pick this overload,
        /// since a Type cannot fill the string second parameter of the other one.
        /// </summary>
        public ApplyTargetFieldAttribute(string path, Type scopeItemType)
        {
            this.TargetField = path;
            this.TargertScopeItemType = scopeItemType;
        }
    }

    /// <summary>
    /// 枚举项的索引
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ItemIndexAttribute : System.Attribute
    {
        private int index;

        /// <summary>
        /// 属性索引
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// Stores the value as given with no range check, so any int, including a negative one, is
        /// kept.
        /// </summary>
        public ItemIndexAttribute(int index)
        {
            Index = index;
        }
    }

    /// <summary>
    /// WebApi 
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RestApiAttribute : System.Attribute
    {
        private bool needPassUserAuthorization;

        public bool NeedPassUserAuthorization
        {
            get { return needPassUserAuthorization; }
            set { needPassUserAuthorization = value; }
        }

        private bool useEncryptTransfer;

        public bool UseEncryptTransfer
        {
            get { return useEncryptTransfer; }
            set { useEncryptTransfer = value; }
        }

        public RestApiAttribute()
        {
        }

        /// <summary>
        /// Sets both flags together; the parameterless constructor leaves both false.
        /// </summary>
        public RestApiAttribute(bool needPassUserAuthorization,bool useEncryptTransfer)
        {
            NeedPassUserAuthorization = needPassUserAuthorization;
            this.UseEncryptTransfer = useEncryptTransfer;
        }
    }
}
