/*
 * Command-line driver for the plug-in assembly loaded from the program's own folder. The first
 * argument names either a task, matched against the Title of its TaskAttribute, or a [Udf] method
 * of the assembly's ProjectExtender subclass. The remaining arguments feed whichever is found. A
 * task takes its properties, constants and agent statuses from NAME=VALUE arguments and prints its
 * State and Message. A rule function gets its arguments converted to its parameter types and
 * prints its return value. Exit code 2 means a usage or lookup error.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DriveWorks;
using DriveWorks.Extensibility;
using DriveWorks.Specification;
using Titan.Rules.Execution;

namespace Example
{
    /// <summary>
    /// Does DriveWorks' part with the plug-in: calls one of its rule functions, or runs one of its
    /// tasks, found by reflection on the plug-in's assembly.
    /// </summary>
    public static class Program
    {
        #region "Subroutines & Functions"
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Example.exe NAME [ARG...]");
                return 2;
            }

            var plugIn = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SWMemReleaseDW.dll"));
            var arguments = args.Skip(1).ToArray();
            // Tasks are searched first, so a task title shadows a rule function with the same
            // name.
            var taskType = plugIn.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<TaskAttribute>()?.Title == args[0]);
            if (taskType != null)
            {
                RunTask((Task)Activator.CreateInstance(taskType), arguments);
                return 0;
            }

            // First throws when the assembly has no ProjectExtender subclass, and only the first
            // one found is searched.
            var extenderType = plugIn.GetTypes().First(t => t.IsSubclassOf(typeof(ProjectExtender)));
            // A method fits when the arguments cover all its required parameters and don't exceed
            // its total count; among fitting overloads, the one with the fewest parameters wins.
            // For example, with three arguments a method with three required parameters is picked
            // over one with five parameters, two of them optional.
            var function = extenderType.GetMethods()
                .Where(m => m.Name == args[0] && m.GetCustomAttribute<UdfAttribute>() != null)
                .Where(m => m.GetParameters().Count(p => !p.IsOptional) <= arguments.Length && m.GetParameters().Length >= arguments.Length)
                .OrderBy(m => m.GetParameters().Length)
                .FirstOrDefault();
            if (function == null)
            {
                Console.Error.WriteLine("No task or rule function " + args[0] + " takes " + arguments.Length + " arguments.");
                return 2;
            }

            // Conversion uses the invariant culture, so "1.5" parses with a dot on any locale;
            // parameters past the given arguments take their declared default.
            var values = function.GetParameters()
                .Select((p, i) => i < arguments.Length ? Convert.ChangeType(arguments[i], p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue)
                .ToArray();
            // A fresh extender instance is created for each call, and a null result prints an
            // empty line.
            Console.WriteLine(function.Invoke(Activator.CreateInstance(extenderType), values));
            return 0;
        }

        /// <summary>
        /// Runs a task with its properties, the project's constants and the group's agents taken
        /// from PROPERTY=VALUE, constant:NAME=VALUE and agent:NAME=Running|Starting|Stopping|Stopped.
        /// </summary>
        private static void RunTask(Task task, string[] arguments)
        {
            // The project and group start empty and hold only what the arguments add.
            var ctx = new SpecificationContext(new Project(), new Group());
            foreach (var argument in arguments)
            {
                // The name is the text before the first '=', so the value may itself contain '='.
                var name = argument.Substring(0, argument.IndexOf('='));
                var value = argument.Substring(name.Length + 1);
                if (name.StartsWith("constant:"))
                {
                    // Adding the same constant name twice throws, because constants are kept in a
                    // dictionary.
                    ctx.Project.Constants.Add(name.Substring("constant:".Length), value);
                }
                else if (name.StartsWith("agent:"))
                {
                    // Any value other than these three, such as Stopped, leaves every flag false.
                    ctx.Group.SetAgentStatus(name.Substring("agent:".Length), new AgentStatus { IsRunning = value == "Running", IsStarting = value == "Starting", IsStopping = value == "Stopping" });
                }
                else
                {
                    // Setting a property the task never registered throws from the dictionary
                    // lookup.
                    task.Properties.SetValue(name, value);
                }
            }

            task.Run(ctx);
            Console.WriteLine(task.State + ": " + task.Message);
        }
        #endregion
    }
}
