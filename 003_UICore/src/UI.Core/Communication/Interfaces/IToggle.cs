/*
 * Switches a digital output on or off by integer id, each call returning a Result.
 */
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Functional;

namespace UI.Core
{
    public interface IToggle
    {
        Task<Result> ToggleOnDout(int id, CancellationToken cancellationToken);

        Task<Result> ToggleOffDout(int id, CancellationToken cancellationToken);
    }
}
