// Stand-in for DriveWorks' API, not the real library: a project's constants and a group's agents.
using System.Collections.Generic;

namespace DriveWorks
{
    /// <summary>
    /// A project constant.
    /// </summary>
    public class ProjectConstant
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// A project's constants, by name.
    /// </summary>
    public class ProjectConstantCollection
    {
        #region "Var"
        private readonly Dictionary<string, ProjectConstant> constants = new Dictionary<string, ProjectConstant>();
        #endregion

        #region "Subroutines & Functions"
        public void Add(string name, string value)
        {
            this.constants.Add(name, new ProjectConstant { Value = value });
        }

        public bool TryGetConstant(string name, out ProjectConstant constant)
        {
            return this.constants.TryGetValue(name, out constant);
        }
        #endregion
    }

    /// <summary>
    /// A DriveWorks project.
    /// </summary>
    public class Project
    {
        public ProjectConstantCollection Constants { get; } = new ProjectConstantCollection();
    }

    /// <summary>
    /// What an AutoPilot agent is doing.
    /// </summary>
    public class AgentStatus
    {
        public bool IsRunning { get; set; }

        public bool IsStarting { get; set; }

        public bool IsStopping { get; set; }
    }

    /// <summary>
    /// A DriveWorks group, with the status of its AutoPilot agents.
    /// </summary>
    public class Group
    {
        #region "Var"
        private readonly Dictionary<string, AgentStatus> agents = new Dictionary<string, AgentStatus>();
        #endregion

        #region "Subroutines & Functions"
        /// <summary>
        /// Tells the group an agent's status.
        /// </summary>
        public void SetAgentStatus(string name, AgentStatus status)
        {
            this.agents[name] = status;
        }

        /// <summary>
        /// Returns the agent's status, or null for an agent that the group doesn't know.
        /// </summary>
        public AgentStatus GetAgentStatus(string name)
        {
            AgentStatus status;
            return this.agents.TryGetValue(name, out status) ? status : null;
        }
        #endregion
    }
}
