/*
 * Network connectivity state, with Unknown as the zero default value.
 */
namespace GalvaRia.Model
{
    public enum NetworkStatus
    {
        Unknown = 0,
        Connected = 1,
        Disconnected = 2,
    }
}
