using System;
using DriveWorks.Extensibility;
using Titan.Rules.Execution;
using DriveWorks.Specification;
using System.Diagnostics;

namespace SWMemReleaseDW
{
    /// <summary>
    /// Exposes the rule functions; every failure is turned into a status string rather than thrown
    /// to the rules engine.
    /// </summary>
    public class MyProjectExtender : ProjectExtender
    {
        /// <summary>
        /// Gets the SolidWorks current memory consuming
        /// </summary>
        /// <param name="extendErrorDescription">   Set to TRUE to extend error description: Default is FALSE</param>
        /// <returns>Return current SW memory consuming</returns>
        [Udf(true),
        FunctionInfo("Reports the current SolidWorks memory usage (Active Private working Set)", "PowerPackZallalin")]
        public string GetSolidWorksCurrentMemoryUsage([ParamInfo("For debugging purpose only!", "Set to TRUE to extend error description: Default is FALSE")] string extendErrorDescription = "FALSE")
        {
            // Default kept when the lookup throws, which is how a missing SLDWORKS counter
            // instance shows up.
            string toReturn = "SolidWorks has not been detected (Not Running) !";
            try
            {
                // Value is in kilobytes, not bytes: the helper divides the counter reading by
                // 1024.
                toReturn = this.GetCurrentSWMemoryWorkingSet().ToString();
            }
            catch (Exception ex)
            {
                // Exact, case-sensitive match: "true" or "True" do not add the exception text.
                if (extendErrorDescription == "TRUE")
                {
                    toReturn += System.Environment.NewLine + ex.ToString();
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Gets the SolidWorks current memory consuming
        /// </summary>
        /// <returns>Return current SW memory consuming</returns>
        [Udf(true),
        FunctionInfo("Reports the current SolidWorks memory usage (Active Private working Set)", "PowerPackZallalin")]
        public string GetSolidWorksCurrentMemoryUsage()
        {
            // Same as the overload above but always hides the exception detail.
            string toReturn = "SolidWorks has not been detected (Not Running) !";
            try
            {
                toReturn = this.GetCurrentSWMemoryWorkingSet().ToString();
            }
            catch (Exception)
            {
            }
            return toReturn;
        }

        /// <summary>
        /// Release SolidWorks (Active Private working Set) memory if it greater than set limit
        /// </summary>
        /// <returns>Returns status=Reseased or Not Released or Error message. Pay attention to Capital letter!</returns>
        [Udf(true),
        FunctionInfo("Release SolidWorks (Active Private working Set) memory if it greater than set limit", "PowerPackZallalin")]
        public string ReleaseSolidWorksMemory([ParamInfo("Set Memory limit (kilobytes)",
            "Set memory limit when to release SW memory used")] int SwMemSizetoRelease)
        {
            try
            {
                // Matches the process by name without extension; when two or more instances run,
                // nothing is trimmed but success is still reported.
                var swProcesses = Process.GetProcessesByName("SLDWORKS");
                // Kilobytes, as is the limit: a limit of 2000000 means about 2 GB.
                long CurrentSWMemoryWorkingSet = this.GetCurrentSWMemoryWorkingSet();

                // Trimming happens only when strictly above the limit; at or below it the "below"
                // message is returned.
                if (swProcesses.Length == 1 && CurrentSWMemoryWorkingSet > SwMemSizetoRelease)
                {
                    // Nudging the working-set bounds makes Windows trim the process's working set.
                    // The cast to int truncates on 64-bit values above int range and can throw,
                    // which lands in the catch.
                    swProcesses[0].MaxWorkingSet = (IntPtr)((int)swProcesses[0].MaxWorkingSet - 1);
                    // Max is lowered before Min so Min never ends up above Max.
                    swProcesses[0].MinWorkingSet = (IntPtr)((int)swProcesses[0].MinWorkingSet - 1);
                }

                // Checked after the trim attempt, so the earlier block never indexes an empty
                // array.
                if (swProcesses.Length == 0)
                {

                    return "SolidWorks is not running!";
                }
                else if (CurrentSWMemoryWorkingSet <= SwMemSizetoRelease)
                {
                    return "Current SW_Mem < SW_Mem to release!";
                }

                return "SolidWorks Memory released successfully";
            }
            catch (Exception)
            {
                // Any exception, including access or counter errors, is reported as "not running".
                return "SolidWorks has not been detected (Not Running)!";
            }
        }

        /// <summary>
        /// Release SolidWorks (Active Private working Set) memory regardless what SW is using at the moment - use it as prevention or refresh
        /// </summary>
        [Udf(true),
        FunctionInfo("Release SolidWorks (Active Private working Set) memory regardless what SW is using at the moment - use it as prevention or refresh", "PowerPackZallalin")]
        public string ReleaseSolidWorksMemory()
        {
            try
            {
                // Unconditional variant: trims whenever exactly one instance is found.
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
                return "SolidWorks Memory released successfully";
            }
            catch (Exception)
            {
                return "SolidWorks has not been detected (Not Running)!";
            }
        }


        /// <summary>
        /// Release SolidWorks (Active Private working Set) memory if it greater than set limit
        /// </summary>
        /// <param name="SwMemSizetoRelease">Memory you wish to release in terms of kilobytes</param>
        /// <param name="extendErrorDescription">For debugging purposed only! Set to TRUE to extend error description!</param>
        [Udf(true), FunctionInfo("Release SolidWorks (Active Private working Set) memory if it greater than set limit", "PowerPackZallalin")]
        public string ReleaseSolidWorksMemory([ParamInfo("Set Memory limit (kilobytes)",
            "Set memory limit when to release SW memory used")] int SwMemSizetoRelease, [ParamInfo("For debugging purposed only!", "Set to TRUE to extend error description!")] bool extendErrorDescription = false)
        {
            try
            {
                // Same logic as the int overload, with the exception text appended when requested.
                var swProcesses = Process.GetProcessesByName("SLDWORKS");
                long CurrentSWMemoryWorkingSet = this.GetCurrentSWMemoryWorkingSet();

                if (swProcesses.Length == 1 && CurrentSWMemoryWorkingSet > SwMemSizetoRelease)
                {
                    swProcesses[0].MaxWorkingSet = (IntPtr)((int)swProcesses[0].MaxWorkingSet - 1);
                    swProcesses[0].MinWorkingSet = (IntPtr)((int)swProcesses[0].MinWorkingSet - 1);
                }

                if (swProcesses.Length == 0)
                {

                    return "SolidWorks is not running!";
                }
                else if (CurrentSWMemoryWorkingSet <= SwMemSizetoRelease)
                {
                    return "Current SW_Mem < SW_Mem to release!";
                }

                return "SolidWorks Memory released successfully";
            }
            catch (Exception ex)
            {
                if (!extendErrorDescription)
                {
                    return "SolidWorks has not been detected (Not Running)!";
                }
                else
                {
                    return "SolidWorks has not been detected (Not Running)!" + System.Environment.NewLine + ex.ToString();
                }
            }
        }

        /// <summary>
        /// Additional: Gets the current SW Working Set - Private
        /// </summary>
        private long GetCurrentSWMemoryWorkingSet()
        {
            // Returns kilobytes of private working set for the instance named SLDWORKS; throws if
            // that instance does not exist.
            long toReturn = 0;
            PerformanceCounter pc = new PerformanceCounter();
            pc.CategoryName = "Process";
            pc.CounterName = "Working Set - Private";
            pc.InstanceName = "SLDWORKS";
            // First NextValue call on a fresh counter; the value is whatever the counter reports
            // at that moment.
            try
            {
                toReturn = Convert.ToInt64(pc.NextValue()) / 1024;
            }
            finally
            {
                pc.Close();
                pc.Dispose();
            }
            return toReturn;
        }

        [Udf(true),
        FunctionInfo("Reports the zero-based index fo the first occurrence of the specified string.\n Returns: The zero-based index postion of value if that string is found, or -1 it is not. If value is string.Empty, the return value is 0. Case sensitive", "PowerPackZallalin")]
        public int FindEx([ParamInfo("Text to Find",
            "The text string to search for")] string textToFind, [ParamInfo("Text to search in",
            "The text string containing the text that is being searched for.")] string textToSearchIn)
        {
            // Culture-sensitive, case-sensitive search; empty textToFind gives 0, null textToSearchIn
            // throws to the rules engine.
            var toReturn = textToSearchIn.IndexOf(textToFind);

            return toReturn;
        }

        [Udf(true)]
        public int FindEx([ParamInfo("Text to Find",
            "The text string to search for")] string textToFind, [ParamInfo("Text to search in",
            "The text string containing the text that is being searched for.")] string textToSearchIn, [ParamInfo("Start Position",
            "Character postion at which to start the search.")] int startPosition)
        {
            // startPosition outside 0..textToSearchIn.Length throws ArgumentOutOfRangeException.
            var toReturn = textToSearchIn.IndexOf(textToFind, startPosition);

            return toReturn;
        }

        [Udf(true)]
        public string FindBetweenEx([ParamInfo("Text to search in",
            "The text string containing the text that is being searched for.")] string strSource, [ParamInfo("Text to Find Start",
            "The text string START")] string strStart, [ParamInfo("Text to Find End",
            "The text string END")] string strEnd)
        {
            // Both markers must occur, the end after the start; else the result is empty.
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start, End;
                // First occurrence of strStart; e.g. "a[b]c" with "[" and "]" gives Start 2, End
                // 3, result "b".
                Start = strSource.IndexOf(strStart, 0) + strStart.Length;
                End = strSource.IndexOf(strEnd, Start);
                return End == -1 ? "" : strSource.Substring(Start, End - Start);
            }
            else
                return "";
        }

        /// <param name="FullText"></param> The text string containing the text that is being searched through
        /// <param name="StartString"></param> The text string START looking from
        /// <param name="EndString"></param> The text string END termination
        /// <param name="IncludeStartString"></param> Include starting string
        /// <param name="IncludeEndString"></param> Include ending string
        [Udf(true)]
        public string FindBetweenEx(string FullText, string StartString, string EndString, bool IncludeStartString = false,
            bool IncludeEndString = false)
        {
            try
            {
                int Start, End;
                // A missing start or end marker lands in the catch.
                Start = FullText.IndexOf(StartString);
                if (Start == -1)
                {
                    throw new ArgumentException("The START text was not found.", nameof(StartString));
                }
                Start += StartString.Length;
                End = FullText.IndexOf(EndString, Start);
                return (IncludeStartString ? StartString : "") + FullText.Substring(Start, End - Start) +
                       (IncludeEndString ? EndString : "");
            }
            catch (Exception e)
            {
                // Failures return the exception text as the result string, indistinguishable from
                // found text by type.
                return e.ToString();
            }
        }


        /// <param name="FullText"></param>  The text string containing the text that is being searched through
        /// <param name="StartString"></param> The text string START looking from
        /// <param name="EndString"></param> The text string END termination
        /// <param name="startIndexStart"></param> Postion at which to start the search
        /// <param name="countStart"></param> Recurring START instance
        /// <param name="countEnd"></param> Recurring END instance
        /// <param name="IncludeStartString"></param> Include starting string
        /// <param name="IncludeEndString"></param> Include ending string
        [Udf(true)]
        public string FindBetweenEx2([ParamInfo("Text to search in",
            "The text string containing the text that is being searched for.")] string FullText, [ParamInfo("START Text to search",
            "The START text string to search for.")] string StartString, [ParamInfo("END Text to search",
            "The END text string to search for.")] string EndString, [ParamInfo("Postion",
            "Character postion at which to start the search in FullText.")] int startIndexStart, [ParamInfo("Instance START",
            "Recurring START Instance")] int countStart, [ParamInfo("Instance END",
            "Recurring END Instance")] int countEnd, [ParamInfo("Include START Text",
            "Include START Text or not.")] bool IncludeStartString = false, [ParamInfo("Include END Text",
            "Include START Text or not.")] bool IncludeEndString = false)
        {
            try
            {
                int Start, End;
                // countStart and countEnd are occurrence numbers: the countStart-th START text from
                // startIndexStart, then the countEnd-th END text after it.
                Start = FullText.IndexOf(StartString, startIndexStart);
                for (int i = 1; i < countStart && Start != -1; i++)
                {
                    Start = FullText.IndexOf(StartString, Start + StartString.Length);
                }
                if (Start == -1)
                {
                    throw new ArgumentException("The START text was not found.", nameof(StartString));
                }
                Start += StartString.Length;
                // The end search begins right after the start marker, so markers cannot overlap.
                End = FullText.IndexOf(EndString, Start);
                for (int i = 1; i < countEnd && End != -1; i++)
                {
                    End = FullText.IndexOf(EndString, End + EndString.Length);
                }
                return (IncludeStartString ? StartString : "") + FullText.Substring(Start, End - Start) +
                       (IncludeEndString ? EndString : "");
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }
    }
}
