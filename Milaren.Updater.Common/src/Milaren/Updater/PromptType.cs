/*
 * Kinds of update prompt, from none to critical, with fixed numeric values.
 */
namespace Milaren.Updater
{
    public enum PromptType
    {
        None = 0,
        Standard = 1,
        Dismissable = 2,
        Critical = 3
    }
}
