using System.Collections.Generic;

namespace EvroVo.Common.Undo
{
    /// <summary>
    /// The undo history of one collection's rows. Each edit the rows report is one undo step,
    /// except that the edits made while IsGroup is true form a single step together.
    /// </summary>
    public class CollectionChangeService
    {
        private readonly Stack<List<Change>> undoSteps = new Stack<List<Change>>();
        private List<Change> currentGroup;
        private bool isUndoing;

        public CollectionChangeService(object root)
        {
            Root = root;
        }

        /// <summary>
        /// The collection whose rows' edits this service records.
        /// </summary>
        public object Root { get; private set; }

        /// <summary>
        /// While true, the edits recorded form one undo step; setting it false closes the step.
        /// </summary>
        public bool IsGroup
        {
            get { return currentGroup != null; }
            set
            {
                if (value == IsGroup)
                {
                    return;
                }
                currentGroup = value ? new List<Change>() : null;
            }
        }

        public bool IsCanUndo
        {
            get { return undoSteps.Count > 0; }
        }

        /// <summary>
        /// Records that the property of target changed from oldValue to newValue. Ignored while an
        /// undo is setting values back.
        /// </summary>
        public void AddChange(object target, string propertyName, object oldValue, object newValue)
        {
            if (isUndoing)
            {
                return;
            }
            var change = new Change(target, propertyName, oldValue, newValue);
            if (currentGroup != null)
            {
                if (currentGroup.Count == 0)
                {
                    undoSteps.Push(currentGroup);
                }
                currentGroup.Add(change);
            }
            else
            {
                undoSteps.Push(new List<Change> { change });
            }
        }

        /// <summary>
        /// Sets back the values of the last step, its latest edit first, and tells each row that
        /// supports it (ISupportUndoNotification).
        /// </summary>
        public void Undo()
        {
            if (undoSteps.Count == 0)
            {
                return;
            }
            var step = undoSteps.Pop();
            if (step == currentGroup)
            {
                currentGroup = new List<Change>();
            }
            isUndoing = true;
            try
            {
                for (var i = step.Count - 1; i >= 0; i--)
                {
                    var change = step[i];
                    change.Target.GetType().GetProperty(change.PropertyName).SetValue(change.Target, change.OldValue);
                    (change.Target as ISupportUndoNotification)?.UndoHappened(change);
                }
            }
            finally
            {
                isUndoing = false;
            }
        }
    }
}
