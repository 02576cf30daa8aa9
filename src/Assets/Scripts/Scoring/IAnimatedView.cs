/*
 * Contract for a view that animates in and can jump to its end.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BeastBreaker.Scoring
{
    public interface IAnimatedView
    {
        Task Show(CancellationToken cancellationToken);
        void Skip();
    }
}
