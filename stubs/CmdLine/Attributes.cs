// Stand-in for the attributes of the CmdLine command-line library (not served by a registry),
// with the members File Transfer Utility (233) sets on its CommandLineArguments class.
namespace CmdLine
{
    using System;

    /// <summary>
    /// Names the program on the class that receives the arguments; the help text shows it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CommandLineArgumentsAttribute : Attribute
    {
        public string Program { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// One parameter: positional when ParameterIndex is 1 or more, else a switch "-Command" or
    /// "/Command". A bool switch is true when given (or takes "-s:false"); other switches take the
    /// next argument or the text after ':' or '='. IsHelp marks the switch that asks for help.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CommandLineParameterAttribute : Attribute
    {
        public string Name { get; set; }

        public string Command { get; set; }

        public int ParameterIndex { get; set; }

        public bool Required { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Value the property starts with when the argument is not given.
        /// </summary>
        public object Default { get; set; }

        /// <summary>
        /// Sample value of the parameter; this stand-in keeps it and does not use it.
        /// </summary>
        public object Value { get; set; }

        public bool IsHelp { get; set; }
    }
}
