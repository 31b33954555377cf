/*
 * Immutable pair of problem-item counts: Menu reports the total and Quit the local count, and
 * ToString gives, for example, "{ all: 3, local: 1 }".
 */
using BelleLin;

namespace GalvaRia.Model
{
    public sealed class ProblemItemCount
    {
        public ProblemItemCount(int all, int local)
        {
            All = all;
            Local = local;
        }

        public int All { get; }
        public int Local { get; }

        public int Menu => this.All;
        public int Quit => this.Local;

        public override string ToString() => $"{{ all: {All}, local: {Local} }}";
    }
}
