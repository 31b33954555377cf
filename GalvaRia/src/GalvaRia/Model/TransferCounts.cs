/*
 * Mutable tally of uploading, downloading and failed transfers, with every field starting at 0.
 */
namespace GalvaRia.Model
{
    public class TransferCounts
    {
        public int Uploading;
        public int Downloading;
        public int Error;
    }
}
