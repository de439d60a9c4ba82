// Stand-in for DriveWorks' API, not the real library: specification tasks and what they run in.
using System;
using DriveWorks.EventFlow;

namespace DriveWorks.Specification
{
    /// <summary>
    /// Names a task class for the specification flow.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TaskAttribute : Attribute
    {
        public TaskAttribute(string title, string icon, string category)
        {
            this.Title = title;
        }

        public string Title { get; }
    }

    /// <summary>
    /// What a task runs in: the project and the group that holds it.
    /// </summary>
    public class SpecificationContext
    {
        public SpecificationContext(Project project, Group group)
        {
            this.Project = project;
            this.Group = group;
        }

        public Project Project { get; }

        public Group Group { get; }
    }

    /// <summary>
    /// A task of the specification flow; the host runs it and reads back its state and message.
    /// </summary>
    public abstract class Task
    {
        #region "Var"
        public FlowPropertyCollection Properties { get; } = new FlowPropertyCollection();

        public NodeExecutionState State { get; private set; }

        public string Message { get; private set; }
        #endregion

        #region "Subroutines & Functions"
        /// <summary>
        /// Runs the task, as the host does when the flow reaches it.
        /// </summary>
        public void Run(SpecificationContext ctx)
        {
            this.Execute(ctx);
        }

        protected abstract void Execute(SpecificationContext ctx);

        protected void SetState(NodeExecutionState state, string message)
        {
            this.State = state;
            this.Message = message;
        }
        #endregion
    }
}
