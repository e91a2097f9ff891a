/*
 * Holds one picture record as bindable properties whose setters all go through Prism's
 * SetProperty, so bound views hear about changes.
 */
using System;

namespace EvroVo.Domain.Models
{
    public class PictureModel : Prism.Mvvm.BindableBase
    {
        private Int64 _ID;
        private Int64 _AdUserID;
        private string _Url;
        private string _Tags;
        private DateTime _CreateTime;
        private DateTime _UpdateTime;

        public Int64 ID
        {
            get { return _ID; }
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current one, so assigning the same ID again notifies nothing.
            set { SetProperty(ref _ID, value); }
        }

        public Int64 AdUserID
        {
            get { return _AdUserID; }
            set { SetProperty(ref _AdUserID, value); }
        }

        public string Url
        {
            get { return _Url; }
            set { SetProperty(ref _Url, value); }
        }

        public string Tags
        {
            get { return _Tags; }
            set { SetProperty(ref _Tags, value); }
        }

        public DateTime CreateTime
        {
            get { return _CreateTime; }
            set { SetProperty(ref _CreateTime, value); }
        }

        public DateTime UpdateTime
        {
            get { return _UpdateTime; }
            // No other setter here updates UpdateTime, so callers must set it themselves.
            set { SetProperty(ref _UpdateTime, value); }
        }
    }
}
