/*
 * Exposes the object that serves as the root for undo tracking.
 */
namespace EvroVo.Common.Undo
{
    public interface ISupportsUndo
    {
        object GetUndoRoot();
    }
}
