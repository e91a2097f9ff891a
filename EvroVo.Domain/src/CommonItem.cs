/*
 * Pairs an integer ID with a display name, filled in either from explicit values or from an enum
 * member. Only Name raises change notifications.
 */
using System;
using EvroVo.Common;
using Prism.Mvvm;
using NewLife;

namespace EvroVo.Domain {
    public class CommonItem:BindableBase {
        private string name;

        public CommonItem() { }
        public CommonItem(int id,string name) {
            ID = id;
            Name = name;
        }
        
        public CommonItem(Enum e) {
            ID = e.ToInt();
            Name = e.GetDescription();
        }

        public int ID { get; set; }

        public string Name { get => name; set=>SetProperty(ref name,value); }
    }
}
