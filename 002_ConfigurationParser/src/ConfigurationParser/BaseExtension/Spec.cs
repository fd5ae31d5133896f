/*
 * Maps a spec element with Id and PatchNo string attributes plus the inherited Remove, Add and
 * Modify children.
 */
using System;
using NLog;
using System.Xml.Serialization;
namespace ConfigurationParser.BaseExtension
{
    #region class Spec

    public class Spec : BaseItems
    {
        [XmlAttribute]
        public String Id { get; set; }

        [XmlAttribute]
        public String PatchNo { get; set; }
    }
    #endregion
}
