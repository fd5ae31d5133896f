/*
 * Holds one numbered patch from a spec or exp add-on file: the Item elements under its Add, Remove
 * and Modify sections, stored as the XElement lists that FamilyDocuments.AddAddOnFile passes in.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Configuration.Generator.Models;

namespace Configuration.Generator
{
    public class Patch
    {
        public int No { get; }
        public List<XElement> AddItems { get; }
        public List<XElement> RemoveItems { get; }
        public List<XElement> ModifyItems { get; }

        public Patch(int no, List<XElement> addItems, List<XElement> removeItems, List<XElement> modifyItems)
        {
            No = no;
            AddItems = addItems;
            RemoveItems = removeItems;
            ModifyItems = modifyItems;
        }
    }
}
