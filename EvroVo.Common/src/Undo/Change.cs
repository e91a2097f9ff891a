namespace EvroVo.Common.Undo
{
    /// <summary>
    /// One recorded edit: the property of the object that changed, with its value before and after.
    /// </summary>
    public class Change
    {
        public Change(object target, string propertyName, object oldValue, object newValue)
        {
            Target = target;
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object Target { get; private set; }

        public string PropertyName { get; private set; }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }
    }
}
