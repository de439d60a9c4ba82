/*
 * Trims the working set of a running SolidWorks process when its private memory exceeds a limit,
 * and reports the outcome as the task state. Execute treats the task property as the name of a
 * project constant, converts that constant's value to a number and picks one of two overloads. A
 * value of -1 forces an unconditional trim, and any other value is a threshold in kilobytes
 * compared with a performance-counter reading. Execute marks success only when the returned string
 * equals "SW Memory released" exactly, so the overloads' messages and that comparison must change
 * together.
 */
using System;
using DriveWorks.Specification;
using DriveWorks;
using System.Diagnostics;
using DriveWorks.EventFlow;

namespace SWMemReleaseDW
{
    [TaskAttribute("Release SolidWorks Memory on fly", "embedded://SWMemReleaseDW.Puzzle-16x16.png", "Service PowerPack Zallalin")]
    public class MDSpecificationMacroTask_SWMemRelease : Task
    {
        #region "Var"
        private FlowProperty<string> SWMemoryLimit { get; }

        #endregion

        #region "Constructor"

        public MDSpecificationMacroTask_SWMemRelease()
        {
            // Execute uses this value as the name of a project constant, and the limit itself
            // comes from that constant's value.
            this.SWMemoryLimit = this.Properties.RegisterStringProperty("SolidWorks Memory Limit", "Enter SolidWorks Memory amount when to release. If SW Active Working memory is greather than this number, the memory will be released.");
        }
        #endregion

        #region "Subroutines & Functions"
        protected override void Execute(SpecificationContext ctx)
        {
            ProjectConstant constant = null;

            // A constant that is not found fails the task before any process is touched.
            if (ctx.Project.Constants.TryGetConstant(this.SWMemoryLimit.Value, out constant))
            {
                //Convert the string memory limit to int
                long _SWMemoryLimit = Convert.ToInt64(constant.Value);
                // A non-numeric constant value makes Convert.ToInt64 throw, and nothing in Execute
                // catches it.
                string result_SW_Mem_Release = "";

                // -1 requests a release regardless of usage. A constant of 1500000, by contrast,
                // trims only when the private working set is above 1500000 KB.
                if (_SWMemoryLimit == -1)
                {
                    result_SW_Mem_Release = Set_SLDWORKS_WorkingSet();
                }
                else
                {
                    result_SW_Mem_Release = Set_SLDWORKS_WorkingSet(_SWMemoryLimit);
                }

                // Any message other than the exact success text, including "not running" and
                // below-limit, marks the task failed.
                if (result_SW_Mem_Release == "SW Memory released")
                {
                    this.SetState(NodeExecutionState.Success, "The SW Mem Release process was successfully:" + result_SW_Mem_Release);

                }
                else
                {
                    this.SetState(NodeExecutionState.Failed, "The SW Mem Release process was NOT successfully:" + result_SW_Mem_Release);
                }

            }
            else
            {
                this.SetState(NodeExecutionState.Failed, "The constant '" + this.SWMemoryLimit.Value + "' does not exist.");
            }


        }

        /// <summary>
        /// The single counter reading drives both the trim decision and the below-limit message.
        /// </summary>
        private string Set_SLDWORKS_WorkingSet(long SwMemSizetoRelease)
        {
            try
            {
                var swProcesses = Process.GetProcessesByName("SLDWORKS");
                // The counter has no SLDWORKS instance to read while SolidWorks is not running.
                long CurrentSWMemoryWorkingSet = swProcesses.Length == 0 ? 0 : this.GetCurrentSWMemoryWorkingSet();



                // The trim happens only with exactly one SLDWORKS process. With two or more,
                // nothing is trimmed, yet the method still reports a release when the reading is
                // above the limit.
                if (swProcesses.Length == 1 && CurrentSWMemoryWorkingSet > SwMemSizetoRelease )
                {
                    // Each bound is read, cast to int and reduced by one, so the new limits sit
                    // just below the current ones.
                    swProcesses[0].MaxWorkingSet = (IntPtr)((int)swProcesses[0].MaxWorkingSet - 1);
                    swProcesses[0].MinWorkingSet = (IntPtr)((int)swProcesses[0].MinWorkingSet - 1);
                }

                // This check runs after the trim step, so the zero-process case returns here with
                // the reading left at 0.
                if (swProcesses.Length == 0)
                {

                    return "SolidWorks is not running!";
                }
                else if (CurrentSWMemoryWorkingSet <= SwMemSizetoRelease)
                {
                    return "Current SW_Mem < SW_Mem to release!";
                }

                return "SW Memory released";
            }
            catch (Exception ex)
            {
                // Any failure becomes a returned message, which Execute reports as a failed state.
                return "Exception occured in SWMemReleaseDW module! - Zallalin WSNBH" + System.Environment.NewLine + ex.Message;
            }
        }

        /// <summary>
        /// Handles the -1 case without reading any counter. It reports a release whenever at least
        /// one SLDWORKS process exists, but trims only when there is exactly one.
        /// </summary>
        private string Set_SLDWORKS_WorkingSet()
        {
            try
            {
                var swProcesses = Process.GetProcessesByName("SLDWORKS");


                if (swProcesses.Length == 1)
                {
                    swProcesses[0].MaxWorkingSet = (IntPtr)((int)swProcesses[0].MaxWorkingSet - 1);
                    swProcesses[0].MinWorkingSet = (IntPtr)((int)swProcesses[0].MinWorkingSet - 1);
                }

                if (swProcesses.Length == 0)
                {

                    return "SolidWorks is not running!";
                }
                return "SW Memory released";
            }
            catch (Exception ex)
            {
                return "Exception occured in SWMemReleaseDW module! - Zallalin WSNBH" + System.Environment.NewLine + ex.Message;
            }
        }

        /// <summary>
        /// Samples the "Working Set - Private" counter for the SLDWORKS instance and converts bytes
        /// to kilobytes by integer division. For example, 3221225472 bytes gives 3145728.
        /// </summary>
        private long GetCurrentSWMemoryWorkingSet()
        {
            long toReturn = 0;
            PerformanceCounter pc = new PerformanceCounter();
            pc.CategoryName = "Process";
            pc.CounterName = "Working Set - Private";
            pc.InstanceName = "SLDWORKS";
            try
            {
                toReturn = Convert.ToInt64(pc.NextValue()) / 1024;
            }
            finally
            {
                // The finally block releases the counter even when NextValue throws. The exception
                // still reaches the caller's catch.
                pc.Close();
                pc.Dispose();
            }
            return toReturn;
        }

        #endregion
    }
}
