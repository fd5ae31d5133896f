/*
 * Program entry point. With arguments, it parses them into the command's options, checks that the
 * required ones are present, and runs the command. With no arguments, it prints the option table
 * instead. In both cases it waits for a key press before exiting.
 */
using System;
using ConfigurationParser.BaseExtension;
using Configuration.Generator.Interpreters;
using ConfigurationParser.Lists;

namespace ConfigurationParser
{
    public static class Entry
    {
        static void Main(string[] args)
        {
            var factory = new CommandFactory(new ReportWriter(), new HardwareVersionInterpreter());
            var parser = factory.GetConsoleCommand();
            
            if (args.Length != 0)
            {
                var options = parser.GetActualOptions();
                options.Parse(args);
                parser.CheckRequiredArguments();
                // Run receives an empty array. Anything Parse could not match is returned by Parse
                // and dropped here, not forwarded.
                parser.Run(Array.Empty<string>());
            }
            else
            {
                Console.WriteLine(parser.ToString());
            }

            Console.WriteLine("Press any key to continue...");
            Console.ReadKey();
        }
    }
}
