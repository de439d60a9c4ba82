// Stand-in for DriveWorks' API, not the real library: the attributes that mark rule functions.
using System;

namespace Titan.Rules.Execution
{
    /// <summary>
    /// Marks a method that the rules engine offers as a rule function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class UdfAttribute : Attribute
    {
        public UdfAttribute(bool isUdf)
        {
        }
    }

    /// <summary>
    /// Describes a rule function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class FunctionInfoAttribute : Attribute
    {
        public FunctionInfoAttribute(string description, string category)
        {
        }
    }

    /// <summary>
    /// Describes a rule function's parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class ParamInfoAttribute : Attribute
    {
        public ParamInfoAttribute(string name, string description)
        {
        }
    }
}
