using BelleLin;
using System.Linq;

namespace GalvaRia.Model
{
    public sealed class OpenFile : ListItem
    {
        #region Public Members

        /// <summary>
        /// Constructor for creating model's collection. Icon will be later loaded in the UI 
        /// with ID from VMDictionary
        /// </summary>
        public OpenFile(string sysPath, string appName)
        {
            // The tooltip puts the name and app on two lines. Description and its tooltip hold the
            // containing directory, which is null for a root path.
            this.Name = System.IO.Path.GetFileName(sysPath);
            this.ItemTooltip = this.Name + "\n" + appName;
            this.DescriptionTooltip = this.Description = System.IO.Path.GetDirectoryName(sysPath);
            this.SysPath = sysPath;
            this.AppName = appName;
        }

        /// <summary>
        /// System path of the item
        /// </summary>
        public string SysPath { get; }

        public string AppName { get; }

        #endregion
    }
}
