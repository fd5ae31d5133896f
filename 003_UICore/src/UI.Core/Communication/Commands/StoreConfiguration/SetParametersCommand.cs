/*
 * Turns a sequence of parameters into one or more ":cfg_setparam:" requests, joining entries with
 * ';' and starting a new request when the next entry would reach 1024 characters. Create is a lazy
 * iterator, so nothing is built until the result is enumerated, and each command's ParameterCount
 * tells how many entries it carries.
 */
using System.Collections.Generic;
using System.Text;
using SerialPortWrapper;

namespace UI.Core.Communication.Commands.StoreConfiguration
{
    /// <summary>
    /// Sends single command to store configuration parameter
    /// </summary>
    public sealed class SetParametersCommand : ICommand
    {
        private readonly byte[] _bytes;
        private readonly int _count;

        private SetParametersCommand(byte[] bytes, int count)
        {
            _bytes = bytes;
            _count = count;
        }

        /// <summary>
        /// Creates new instance of the class and returns it as <see cref="IEnumerable{T}"/>
        /// </summary>
        /// <param name="parameters">Pair of keys and values to be setted in device</param>
        /// <returns><see cref="IEnumerable{T}"/>List of commands</returns>
        public static IEnumerable<SetParametersCommand> Create(IEnumerable<SetParameter> parameters)
        {
            using (IEnumerator<SetParameter> enumerator = parameters.GetEnumerator())
            {
                // An empty sequence yields no commands.
                if (enumerator.MoveNext() == false)
                {
                    yield break;
                }

                var commandText = new StringBuilder(1024);
                commandText.Append(":cfg_setparam:");
                int parameterCount = 0;

                do
                {
                    SetParameter parameter = enumerator.Current;
                    if (parameter == null)
                    {
                        // In a do-while, continue jumps to the MoveNext condition, so null entries
                        // are skipped; a sequence of only nulls yields nothing because the count
                        // stays 0.
                        continue;
                    }

                    string text = parameter.CommandText;
                    // Example: with the 14-character prefix and 5-character entries plus ';', 168
                    // entries fill 1022 characters; the 169th would reach 1027, so those 168 are
                    // sent as 1022 characters after dropping ';' and adding the carriage return.
                    if (commandText.Length + text.Length >= 1024)
                    {
                        commandText.Length -= 1;
                        commandText.Append("\r");

                        var command = new SetParametersCommand(Encoding.ASCII.GetBytes(commandText.ToString()), parameterCount);
                        yield return command;

                        commandText.Clear();
                        commandText.Append(":cfg_setparam:");
                        parameterCount = 0;
                    }

                    commandText.Append(text).Append(";");
                    parameterCount++;
                } while (enumerator.MoveNext());

                if (parameterCount != 0)
                {
                    commandText.Length -= 1;
                    commandText.Append("\r");

                    var command = new SetParametersCommand(Encoding.ASCII.GetBytes(commandText.ToString()), parameterCount);
                    yield return command;
                }
            }
        }

        public byte[] Bytes => _bytes;

        public int ParameterCount => _count;
    }
}
