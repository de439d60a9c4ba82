// Stand-in for DriveWorks' API, not the real library: a task's properties and its end state.
using System.Collections.Generic;

namespace DriveWorks.EventFlow
{
    /// <summary>
    /// How a task's run ended.
    /// </summary>
    public enum NodeExecutionState
    {
        Success,
        Failed
    }

    /// <summary>
    /// A task's property, whose value the host sets before the task runs.
    /// </summary>
    public class FlowProperty<T>
    {
        public T Value { get; set; }
    }

    /// <summary>
    /// The properties that a task registers, by name.
    /// </summary>
    public class FlowPropertyCollection
    {
        #region "Var"
        private readonly Dictionary<string, FlowProperty<string>> stringProperties = new Dictionary<string, FlowProperty<string>>();
        #endregion

        #region "Subroutines & Functions"
        /// <summary>
        /// Registers a string property; it reads "" until the host sets it.
        /// </summary>
        public FlowProperty<string> RegisterStringProperty(string name, string description)
        {
            var property = new FlowProperty<string> { Value = "" };
            this.stringProperties.Add(name, property);
            return property;
        }

        /// <summary>
        /// Sets a registered property's value, as the host does from the specification flow.
        /// </summary>
        public void SetValue(string name, string value)
        {
            this.stringProperties[name].Value = value;
        }
        #endregion
    }
}
