/*
 * Holds a program number state and its 16-bit numbers, both set once at construction. The list is
 * the one that was passed in.
 */
using System.Collections.Generic;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    public sealed class ProgramNumberResponse
    {
        public ProgramNumberResponse(ProgramNumberState state, List<ushort> numbers)
        {
            State = state;
            Numbers = numbers;
        }

        public ProgramNumberState State { get; }

        public List<ushort> Numbers { get; }
    }
}
