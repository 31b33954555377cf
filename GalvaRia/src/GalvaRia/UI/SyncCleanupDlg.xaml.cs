/*
 * Button modes carry explicit values from 0 to 4; None is the default.
 */
using System.Windows.Controls;

namespace GalvaRia.UI
{
    public enum LandeLinDlgButtonMode
    {
        None = 0,
        Continue = 1,
        RetryExit = 2,
        Review = 3,
        Exit = 4,
    }
}
