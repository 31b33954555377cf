/*
 * Chooses the description, image name and in-image labels for the current FTUX page, reading the
 * page from the base view model and falling back to base values for pages it does not customise.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Shared.UI;

namespace GalvaRia.UI
{
	internal class CloudFilesFTUXDlgViewModel : FTUXDlgViewModel
	{
		public string DescriptionText
		{
			get
			{
				if (base.page == FTUXPage.MFOMenu)
				{
					// The MFO menu description has the service name substituted into its format
					// string.
					return StringUtils.SafeFormat(GalvaRia.Properties.Resources.FTUXDescriptionMFOMenuCF, GalvaRia.Properties.Resources.ServiceName);
				}
				return base.DescriptionText;
			}
		}

		public override string ImageSourceName
		{
			get
			{
				switch (base.page)
				{
				case FTUXPage.Explorer:
					return "cf_ftux_explorer";
				case FTUXPage.Menu:
					// The menu image depends on an engine feature flag; when no features are
					// loaded the flag counts as off, giving the older image.
					if (!IsUsmEnabled())
					{
						return "cf_ftux_menu_old";
					}
					return "cf_ftux_menu";
				case FTUXPage.MFOMenu:
					return "cf_ftux_mfo_menu";
				case FTUXPage.MFOIcons:
					return "cf_ftux_mfo_icons";
				case FTUXPage.Final:
					return "cf_ftux_final";
				default:
					return base.ImageSourceName;
				}
			}
		}

		public ObservableCollection<InImageLabel> InImageLabels
		{
			get
			{
				if (base.page == FTUXPage.MFOMenu)
				{
					ObservableCollection<InImageLabel> observableCollection = new ObservableCollection<InImageLabel>();
					// The coordinates and width place the label over the MFO menu image, and a new
					// collection is built on every read.
					observableCollection.Add(new InImageLabel
					{
						Text = Source.SystemTranslations.AlwaysKeepOnThisDevice(),
						FontSize = 16.0,
						FontWeight = FontWeights.Normal,
						Left = 370.0,
						Top = 333.0,
						MaxWidth = 280.0
					});
					return observableCollection;
				}
				return base.InImageLabels;
			}
		}

		private bool IsUsmEnabled()
		{
			return GalvaRia.Model.EngineFeatures.Features?.UsmEnabled ?? false;
		}
	}
}
