// Stand-in for the library ManyConsole (not served here): ConsoleCommand, a command whose options are
// Mono.Options options, with required options checked after parsing, and ConsoleHelpAsException.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Options;

namespace ManyConsole
{
    public abstract class ConsoleCommand
    {
        private readonly OptionSet options = new OptionSet();
        private readonly List<RequiredOption> requiredOptions = new List<RequiredOption>();

        public string Command { get; private set; }

        public string OneLineDescription { get; private set; }

        public ConsoleCommand IsCommand(string command, string oneLineDescription = "")
        {
            Command = command;
            OneLineDescription = oneLineDescription;
            return this;
        }

        public ConsoleCommand HasOption(string prototype, string description, Action<string> action)
        {
            options.Add(prototype, description, action);
            return this;
        }

        public ConsoleCommand HasRequiredOption(string prototype, string description, Action<string> action)
        {
            var required = new RequiredOption();
            options.Add(prototype, description, value =>
            {
                required.WasIncluded = true;
                action(value);
            });
            required.Name = options.Last().GetNames().OrderByDescending(name => name.Length).First();
            requiredOptions.Add(required);
            return this;
        }

        public OptionSet GetActualOptions()
        {
            var result = new OptionSet();
            foreach (var option in options)
            {
                result.Add(option);
            }

            return result;
        }

        public virtual void CheckRequiredArguments()
        {
            var missing = requiredOptions.Where(o => !o.WasIncluded).Select(o => o.Name).OrderBy(name => name).ToArray();
            if (missing.Any())
            {
                throw new ConsoleHelpAsException("Missing option: " + string.Join(", ", missing));
            }
        }

        public abstract int Run(string[] remainingArguments);

        private class RequiredOption
        {
            public string Name { get; set; }

            public bool WasIncluded { get; set; }
        }
    }

    public class ConsoleHelpAsException : Exception
    {
        public ConsoleHelpAsException(string message) : base(message)
        {
        }
    }
}
