namespace GalvaRia
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Shared;
    using static Shared.Native.Common;
    using Shared.UI;
    
    /// <summary> Helper methods to use while debugging </summary>
    internal static class DebugHelper
    {
        /// <summary> Breaks out of a method if in designer </summary>
        internal static void SkipInDesigner()
        {
            // A fresh DependencyObject is enough to read the design-mode flag; no visual tree is
            // needed.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Throwing stops the calling method, so code after the call never runs in the
                // designer.
                throw new DebugDesignerException();
            }
        }

        /// <summary> Exception for when the code is intentionally throwing because of the designer </summary>
        [Serializable]
        internal class DebugDesignerException : Exception
        {
            internal DebugDesignerException()
                : base("Aborting in designer")
            {
            }
        }
    }
}
