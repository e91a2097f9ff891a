/*
 * Lets an object be told when a change is undone or redone.
 */
using EvroVo.Common.Utils;

namespace EvroVo.Common.Undo
{
    public interface ISupportUndoNotification
    {
        void UndoHappened(Change change);
        void RedoHappened(Change change);

    }
}
