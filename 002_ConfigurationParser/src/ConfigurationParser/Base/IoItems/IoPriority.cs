/*
 * Base of IoEventOnly. It maps Collection and Default as string attributes that stay null when the
 * element omits them.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.IoItems
{
    #region class IoPriority

    public class IoPriority
    {
        [XmlAttribute]
        public String Collection { get; set; }

        [XmlAttribute]
        public String Default { get; set; }
        public IoPriority()
        {
        }
    }
    #endregion
}
