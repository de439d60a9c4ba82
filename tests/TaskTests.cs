/*
 * xUnit checks of the two specification tasks, run as the host runs them. One property is set,
 * then Run is called with a context whose project constants and group agents each test fills
 * first. The AutoPilot status task is checked for a known agent, an agent flagged both running and
 * stopping, an unknown agent and an empty name. The memory release task is checked for a limit
 * read through a named constant, with and without the SLDWORKS process, and for a constant that
 * doesn't exist.
 */
using DriveWorks;
using DriveWorks.EventFlow;
using DriveWorks.Specification;
using Xunit;

namespace SWMemReleaseDW.Tests
{
    /// <summary>
    /// The two tasks, run as the host runs them on the DriveWorks stand-in.
    /// </summary>
    public class TaskTests
    {
        /// <summary>
        /// xUnit creates the class anew for each test, so constants added in one test never collide
        /// with another's.
        /// </summary>
        private readonly SpecificationContext ctx = new SpecificationContext(new Project(), new Group());

        /// <summary>
        /// The named property must already be registered by the task; the task is returned so its
        /// State and Message can be read.
        /// </summary>
        private Task Run(Task task, string property, string value)
        {
            task.Properties.SetValue(property, value);
            task.Run(this.ctx);
            return task;
        }

        [Fact]
        public void AutoPilotStatusReportsTheAgentsStatusStoppingFirst()
        {
            this.ctx.Group.SetAgentStatus("CAD01", new AgentStatus { IsRunning = true });
            // CAD02 has both IsRunning and IsStopping set, so expecting Stopping shows that
            // Stopping is reported ahead of Running.
            this.ctx.Group.SetAgentStatus("CAD02", new AgentStatus { IsRunning = true, IsStopping = true });

            var task = this.Run(new MDSpecificationMacroTask_AutopilotStatus(), "AutoPilot Name", "CAD01");

            Assert.Equal(NodeExecutionState.Success, task.State);
            Assert.EndsWith("Running", task.Message);
            Assert.EndsWith("Stopping", this.Run(new MDSpecificationMacroTask_AutopilotStatus(), "AutoPilot Name", "CAD02").Message);
        }

        [Fact]
        public void AutoPilotStatusOfAnUnknownAgentIsAnError()
        {
            var task = this.Run(new MDSpecificationMacroTask_AutopilotStatus(), "AutoPilot Name", "CAD03");

            Assert.Equal(NodeExecutionState.Failed, task.State);
            // Group.GetAgentStatus returns null for a name it never stored, and the message ends
            // by naming that null.
            Assert.EndsWith("#ERROR! Autopilot agent status is unknown. agentStatus=null", task.Message);
        }

        [Fact]
        public void AutoPilotStatusFailsWithoutAName()
        {
            var task = this.Run(new MDSpecificationMacroTask_AutopilotStatus(), "AutoPilot Name", "");

            Assert.Equal(NodeExecutionState.Failed, task.State);
        }

        [Fact]
        public void SWMemReleaseReleasesNothingBelowTheLimit()
        {
            // The property holds the constant's name, not the limit; the task looks up the value,
            // here int.MaxValue.
            this.ctx.Project.Constants.Add("SWMemLimit", "2147483647");

            using (new SolidWorksStandIn())
            {
                var task = this.Run(new MDSpecificationMacroTask_SWMemRelease(), "SolidWorks Memory Limit", "SWMemLimit");

                Assert.Equal(NodeExecutionState.Failed, task.State);
                Assert.Equal("The SW Mem Release process was NOT successfully:Current SW_Mem < SW_Mem to release!", task.Message);
            }
        }

        [Fact]
        public void SWMemReleaseReadsTheLimitFromTheNamedConstant()
        {
            // No SLDWORKS process runs here, so the task reports that instead, and the closing
            // check shows the constant still holds -1.
            this.ctx.Project.Constants.Add("SWMemLimit", "-1");

            var task = this.Run(new MDSpecificationMacroTask_SWMemRelease(), "SolidWorks Memory Limit", "SWMemLimit");

            Assert.Equal(NodeExecutionState.Failed, task.State);
            Assert.Equal("The SW Mem Release process was NOT successfully:SolidWorks is not running!", task.Message);
            ProjectConstant constant;
            this.ctx.Project.Constants.TryGetConstant("SWMemLimit", out constant);
            Assert.Equal("-1", constant.Value);
        }

        [Fact]
        public void SWMemReleaseFailsWhenTheConstantDoesNotExist()
        {
            var task = this.Run(new MDSpecificationMacroTask_SWMemRelease(), "SolidWorks Memory Limit", "Missing");

            Assert.Equal(NodeExecutionState.Failed, task.State);
            // A missing constant fails with its own message, without the release prefix seen in
            // the other tests.
            Assert.Equal("The constant 'Missing' does not exist.", task.Message);
        }
    }
}
