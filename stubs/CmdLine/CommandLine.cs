// Stand-in for the CmdLine command-line library (not served by a registry): CommandLine.Parse<T>,
// its exceptions and ArgumentHelp, the members File Transfer Utility (233) calls.
namespace CmdLine
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    public static class CommandLine
    {
        /// <summary>
        /// Fills a new T from this process's command line (its arguments after the program name).
        /// </summary>
        /// <exception cref="CommandLineHelpException">The help switch was given.</exception>
        /// <exception cref="CommandLineException">An argument is unknown, lacks its value or is missing.</exception>
        public static T Parse<T>() where T : new()
        {
            return Parse<T>(Environment.GetCommandLineArgs().Skip(1).ToArray());
        }

        private static T Parse<T>(string[] args) where T : new()
        {
            var help = new ArgumentHelp(typeof(T));
            var result = new T();
            foreach (var parameter in help.Parameters.Where(p => p.Attribute.Default != null))
                Assign(result, parameter, parameter.Attribute.Default, help);

            var given = new HashSet<ArgumentHelp.Parameter>();
            var position = 0;
            for (var i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                ArgumentHelp.Parameter parameter;
                object value;
                if (arg.Length > 1 && (arg[0] == '-' || arg[0] == '/'))
                {
                    var separator = arg.IndexOfAny(new[] { ':', '=' });
                    var command = separator < 0 ? arg.Substring(1) : arg.Substring(1, separator - 1);
                    parameter = help.Parameters.FirstOrDefault(p => p.Attribute.ParameterIndex < 1 &&
                        string.Equals(p.Attribute.Command, command, StringComparison.OrdinalIgnoreCase));
                    if (parameter == null)
                        throw new CommandLineException(help.WithMessage(string.Format("Unknown parameter '{0}'", arg)));

                    if (parameter.Attribute.IsHelp)
                        throw new CommandLineHelpException(help);

                    if (separator >= 0)
                        value = arg.Substring(separator + 1);
                    else if (parameter.Property.PropertyType == typeof(bool))
                        value = true;
                    else if (i + 1 < args.Length)
                        value = args[++i];
                    else
                        throw new CommandLineException(help.WithMessage(string.Format("The parameter '{0}' needs a value", arg)));
                }
                else
                {
                    position++;
                    parameter = help.Parameters.FirstOrDefault(p => p.Attribute.ParameterIndex == position);
                    if (parameter == null)
                        throw new CommandLineException(help.WithMessage(string.Format("Unexpected argument '{0}'", arg)));

                    value = arg;
                }

                Assign(result, parameter, value, help);
                given.Add(parameter);
            }

            var missing = help.Parameters.FirstOrDefault(p => p.Attribute.Required && !given.Contains(p));
            if (missing != null)
                throw new CommandLineException(help.WithMessage(string.Format("The parameter '{0}' is required", missing.Attribute.Name)));

            return result;
        }

        private static void Assign(object target, ArgumentHelp.Parameter parameter, object value, ArgumentHelp help)
        {
            var type = parameter.Property.PropertyType;
            try
            {
                if (value != null && !type.IsInstanceOfType(value))
                    value = TypeDescriptor.GetConverter(type).ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, value);
            }
            catch (Exception e) when (e is FormatException || e is NotSupportedException || e.InnerException is FormatException)
            {
                throw new CommandLineException(help.WithMessage(string.Format("'{0}' is not a valid value for {1}", value, parameter.Attribute.Name)));
            }

            parameter.Property.SetValue(target, value, null);
        }
    }

    /// <summary>
    /// The parameters of an arguments class, the message of a failed parse and the help text.
    /// </summary>
    public class ArgumentHelp
    {
        internal ArgumentHelp(Type argumentsType)
        {
            Arguments = (CommandLineArgumentsAttribute)Attribute.GetCustomAttribute(argumentsType, typeof(CommandLineArgumentsAttribute))
                ?? new CommandLineArgumentsAttribute();
            Parameters = argumentsType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new Parameter(p, (CommandLineParameterAttribute)Attribute.GetCustomAttribute(p, typeof(CommandLineParameterAttribute))))
                .Where(p => p.Attribute != null)
                .ToList();
        }

        private ArgumentHelp(ArgumentHelp help, string message)
        {
            Arguments = help.Arguments;
            Parameters = help.Parameters;
            Message = message;
        }

        /// <summary>
        /// What was wrong with the command line; empty when help was asked for.
        /// </summary>
        public string Message { get; private set; } = string.Empty;

        internal CommandLineArgumentsAttribute Arguments { get; private set; }

        internal List<Parameter> Parameters { get; private set; }

        internal ArgumentHelp WithMessage(string message)
        {
            return new ArgumentHelp(this, message);
        }

        /// <summary>
        /// The title, description and usage, then one line a parameter with its description
        /// indented by margin, the lines wrapped to width (no wrapping when width is too small).
        /// </summary>
        public string GetHelpText(int width, int margin)
        {
            var text = new StringBuilder();
            foreach (var line in new[] { Arguments.Title, Arguments.Description })
                if (!string.IsNullOrEmpty(line))
                    Append(text, line, string.Empty, width);

            var usage = new StringBuilder(Arguments.Program ?? string.Empty);
            foreach (var parameter in Parameters.Where(p => p.Attribute.ParameterIndex > 0).OrderBy(p => p.Attribute.ParameterIndex))
                usage.AppendFormat(parameter.Attribute.Required ? " {0}" : " [{0}]", parameter.Attribute.Name);
            foreach (var parameter in Parameters.Where(p => p.Attribute.ParameterIndex < 1))
                usage.AppendFormat(parameter.Attribute.Required ? " {0}" : " [{0}]", parameter.Usage);
            text.AppendLine();
            Append(text, usage.ToString(), string.Empty, width);
            text.AppendLine();

            var column = Parameters.Max(p => p.Usage.Length) + 2;
            foreach (var parameter in Parameters)
            {
                var head = new string(' ', margin) + parameter.Usage.PadRight(column);
                Append(text, head + parameter.Attribute.Description, new string(' ', head.Length), width);
            }

            return text.ToString();
        }

        private static void Append(StringBuilder text, string line, string indent, int width)
        {
            while (width > indent.Length + 20 && line.Length >= width)
            {
                var cut = line.LastIndexOf(' ', width - 1);
                if (cut <= indent.Length)
                    cut = width - 1;
                text.AppendLine(line.Substring(0, cut).TrimEnd());
                line = indent + line.Substring(cut).TrimStart();
            }

            text.AppendLine(line);
        }

        internal sealed class Parameter
        {
            internal Parameter(PropertyInfo property, CommandLineParameterAttribute attribute)
            {
                Property = property;
                Attribute = attribute;
            }

            internal PropertyInfo Property { get; private set; }

            internal CommandLineParameterAttribute Attribute { get; private set; }

            internal string Usage
            {
                get
                {
                    if (Attribute.ParameterIndex > 0)
                        return Attribute.Name;
                    return Property.PropertyType == typeof(bool)
                        ? "-" + Attribute.Command
                        : string.Format("-{0} {1}", Attribute.Command, Attribute.Name);
                }
            }
        }
    }

    /// <summary>
    /// The command line could not be parsed; ArgumentHelp tells why and holds the help text.
    /// </summary>
    [Serializable]
    public class CommandLineException : Exception
    {
        public CommandLineException(ArgumentHelp argumentHelp)
            : base(argumentHelp.Message)
        {
            ArgumentHelp = argumentHelp;
        }

        public ArgumentHelp ArgumentHelp { get; private set; }
    }

    /// <summary>
    /// The help switch was given; ArgumentHelp holds the help text.
    /// </summary>
    [Serializable]
    public class CommandLineHelpException : CommandLineException
    {
        public CommandLineHelpException(ArgumentHelp argumentHelp)
            : base(argumentHelp)
        {
        }
    }
}
