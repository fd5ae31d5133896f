/*
 * Inherits IoPriority's Collection and Default attributes and declares nothing of its own.
 */
namespace ConfigurationParser.Base.IoItems
{
    #region class IoEventOnly

    public class IoEventOnly : IoPriority
    {
        public IoEventOnly()
        {
        }
    }
    #endregion
}
