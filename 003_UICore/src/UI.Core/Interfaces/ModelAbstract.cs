/*
 * Empty model base layered over Model; ViewModelAbstract requires it.
 */
using WPF.Base;

namespace UI.Core.Interfaces
{
    public abstract class ModelAbstract : Model
    {
    }
}
