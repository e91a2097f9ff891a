/*
 * Collection of undoable rows that owns one CollectionChangeService built over itself. It attaches
 * that service to each item as the item is inserted, so the item's setters record into it.
 */
using System.Collections.ObjectModel;
using EvroVo.Common.Undo;

namespace EvroVo.Domain.Models.Undo
{
    public class ObservableCollectionUndo<T> : ObservableCollection<T>
        where T :IUndoModel,new()
    {
        private CollectionChangeService _Service;
        public CollectionChangeService Service 
        {
            get { return this._Service; }
            set { this._Service = value; }
        }
        public ObservableCollectionUndo()
            :base()
        {
            this.Service = new CollectionChangeService(this);
        }

        protected override void InsertItem(int index, T item)
        {
            item.Service = this.Service;
            base.InsertItem(index, item);
        }
    }
}
