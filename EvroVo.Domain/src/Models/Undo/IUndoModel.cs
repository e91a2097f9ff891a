/*
 * Gives a model a settable CollectionChangeService from EvroVo.Common.Undo.
 */
using System.Linq.Expressions;
using EvroVo.Common.Undo;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Models.Undo {
    public interface IUndoModel {
        CollectionChangeService Service { get; set; }
    }
}
