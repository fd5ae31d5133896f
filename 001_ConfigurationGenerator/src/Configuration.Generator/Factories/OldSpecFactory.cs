/*
 * Builds Spec models directly from XML. Each element supplies a required integer Id and the Item
 * children of its own Add, Remove and Modify blocks, and every input element yields one Spec, in
 * input order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Configuration.Generator.Exceptions;
using Configuration.Generator.Models;

namespace Configuration.Generator.Factories
{
    public class OldSpecFactory : ISpecFactory
    {
        private readonly IXElementParser _configurationElementFactory;

        public OldSpecFactory(IXElementParser configurationElementFactory)
        {
            _configurationElementFactory = configurationElementFactory ??
                                           throw new ArgumentNullException(nameof(configurationElementFactory));
        }

        public List<Models.Spec> BuildSpecs(System.Collections.Generic.ICollection<XElement> specElements, List<SpecFile> specFiles)
        {
            // Capacity equals the input count because no element is skipped here.
            var specs = new List<Models.Spec>(specElements.Count);
            foreach (var specElement in specElements)
            {
                // A missing or non-integer Id throws InvalidConfigurationException carrying this
                // element; PatchNo is never set, so it stays at its int default of 0.
                var id =  _configurationElementFactory.ParseIntStrict(specElement, "Id");
                //Add
                var addItems = _configurationElementFactory.ParseElementsElements(specElement, "Add", "Item");
                //Remove
                var removeItems = _configurationElementFactory.ParseElementsElements(specElement, "Remove", "Item");
                //Modify
                var modifyItems = _configurationElementFactory.ParseElementsElements(specElement, "Modify", "Item");

                var spec = new Models.Spec(specElement, addItems, removeItems, modifyItems)
                {
                    Id = id
                };
            
                specs.Add(spec);
            }

            return specs;
        }
    }
}
