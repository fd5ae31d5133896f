/*
 * Holds the id of one add-on file, taken from its numeric file name, together with its patches in
 * document order.
 */
using System.Collections.Generic;

namespace Configuration.Generator
{
    public class SpecFile
    {
        public int Id { get; }
        public List<Patch> Patches { get; }

        public SpecFile(int id)
        {
            Id = id;
            Patches = new List<Patch>();
        }
    }
}
