/*
 * Reports whether an AutoPilot agent on a named computer is running, as the outcome message of a
 * specification task. The constructor registers three string properties, and Execute reads only
 * the AutoPilot name. Execute looks up the agent status through the context's group, maps its
 * flags to a single word and sets a success or failed state.
 */
using DriveWorks.Specification;
using DriveWorks;
using DriveWorks.EventFlow;

namespace SWMemReleaseDW
{
    /// <summary>
    /// The attribute supplies the task's display title, an embedded icon resource and a category
    /// string.
    /// </summary>
    [TaskAttribute("Get AutoPilot Status", "embedded://SWMemReleaseDW.Puzzle-16x16.png", "Service PowerPack Zallalin")]
    public class MDSpecificationMacroTask_AutopilotStatus : Task
    {
        #region "Var"

        private FlowProperty<string> MyName { get; }
        private FlowProperty<string> MyValue { get; }

        private FlowProperty<string> AutoPilotName { get; }
        #endregion

        #region "Constructor"

        public MDSpecificationMacroTask_AutopilotStatus()
        {
            this.MyName = this.Properties.RegisterStringProperty("Name-zallalin", "Name of the constant to set.-zallalin"); 
            this.MyValue = this.Properties.RegisterStringProperty("Value-zallalin", "Value of the constant.-zallalin");

            // Execute passes this value to GetAgentStatus as the agent's identifier.
            this.AutoPilotName = this.Properties.RegisterStringProperty("AutoPilot Name", "Enter AutoPilot Name. Computer Name where AP is installed");
        }
        #endregion

        #region "Subroutines & Functions"

        protected override void Execute(SpecificationContext ctx)
        {
            // An empty name skips the lookup and fails the task, so the failure message quotes an
            // empty name.
            if (this.AutoPilotName.Value != "")
            {
                // Stays "Stopped" when a status exists but none of the three flags below is set.
                string agentStatus_str = "Stopped";

                var agentStatus = ctx.Group.GetAgentStatus(this.AutoPilotName.Value);
                if (agentStatus is null)
                {

                    agentStatus_str = "#ERROR! Autopilot agent status is unknown. agentStatus=null";
                }
                else
                {

                    // The checks are not exclusive. If several flags are true, the last match
                    // wins, so Stopping overrides Starting, which overrides Running.
                    if (agentStatus.IsRunning)
                    {
                        agentStatus_str = "Running";
                    }

                    if (agentStatus.IsStarting)
                    {
                        agentStatus_str = "Starting";
                    }

                    if (agentStatus.IsStopping)
                    {
                        agentStatus_str = "Stopping";
                    }
                }

                // Status is appended with no separator; an unknown status sets Failed.
                this.SetState(agentStatus is null ? NodeExecutionState.Failed : NodeExecutionState.Success, "The constant value was successfully set" + agentStatus_str);
            }

            else
            {
                this.SetState(NodeExecutionState.Failed, "The constant '" + this.AutoPilotName.Value + "' does not exist.");
            }


        }
        #endregion
    }
}
