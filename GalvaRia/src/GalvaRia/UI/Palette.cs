/*
 * Supplies shared color brushes. The static constructor fills the public brush fields by
 * deserializing an embedded JSON resource into named entries and picking fixed names from them.
 * MilarenBlue returns a fixed seasonal brush on four month/day pairs and the loaded blue brush
 * otherwise. Load failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Media;

namespace GalvaRia.UI
{
	public static class Palette
	{
		#region Fields

		/// <summary>
		/// These stay null until the static constructor assigns them; if reading fails or a lookup
		/// throws, that field and every later one keep null.
		/// </summary>
		public static readonly SolidColorBrush MilarenBlueBrush = null;
		public static readonly SolidColorBrush MilarenBannerBlueBrush = null;
		public static readonly SolidColorBrush MilarenLightBannerBlueBrush = null;
		public static readonly SolidColorBrush MilarenGrayBrush = null;
		public static readonly SolidColorBrush MilarenLightGrayBrush = null;
		public static readonly SolidColorBrush MilarenLighterGrayBrush = null;
		public static readonly SolidColorBrush MilarenYellorange = null;
		public static readonly SolidColorBrush MilarenWhite = null;
		public static readonly SolidColorBrush ListViewItemHoverBgColor = null;
		public static readonly SolidColorBrush ListViewItemSelectedBgColor = null;

		private static readonly SolidColorBrush ValentinesBrush =
			new SolidColorBrush(Color.FromRgb(192, 0, 0));

		private static readonly SolidColorBrush SaintPatricksBrush =
			new SolidColorBrush(Color.FromRgb(32, 160, 32));

		private static readonly SolidColorBrush HalloweenBrush =
			new SolidColorBrush(Color.FromRgb(192, 96, 0));

		private static readonly SolidColorBrush ChristmasBrush =
			new SolidColorBrush(Color.FromRgb(32, 128, 32));

		#endregion

		#region Properties

		/// <summary>
		/// Uses local time; e.g. on 31 October it returns HalloweenBrush, and outside the four
		/// dates it returns MilarenBlueBrush, which may be null.
		/// </summary>
		public static SolidColorBrush MilarenBlue
		{
			get
			{
				var date = DateTime.Now;
				if ((date.Month == 2) && (date.Day == 14)) return ValentinesBrush;
				if ((date.Month == 3) && (date.Day == 17)) return SaintPatricksBrush;
				if ((date.Month == 10) && (date.Day == 31)) return HalloweenBrush;
				if ((date.Month == 12) && (date.Day == 25)) return ChristmasBrush;
				return MilarenBlueBrush;
			}
		}

		#endregion

		[DataContract]
		private sealed class MilarenColor
		{
			#region Properties

			/// <summary>
			/// A new brush on each read: Alpha is scaled to a byte and rounded, e.g. 0.5 gives 128,
			/// written "80", then prefixed to Hex as "#80" + Hex.
			/// </summary>
			internal SolidColorBrush Brush
			{
				get
				{
					return new SolidColorBrush(
						(Color) ColorConverter.ConvertFromString(
							$"#{(int) ((Alpha * 255d) + 0.5):X2}{Hex}"));
				}
			}

			[DataMember(Name = "name")]
			internal string Name { get; set; }

			[DataMember(Name = "hex")]
			private string Hex { get; set; }

			[DataMember(Name = "alpha")]
			private double Alpha { get; set; }

			#endregion
		}

		#region Constructors

		static Palette()
		{
			try
			{
				var deserializerSettings =
					new DataContractJsonSerializerSettings()
					{ UseSimpleDictionaryFormat = true };

				var deserializer =
					new DataContractJsonSerializer(
						typeof(List<MilarenColor>), deserializerSettings);

				using (var stream = new MemoryStream(Properties.Resources.bdl))
				{
					if (deserializer.ReadObject(stream) is
						List<MilarenColor> palette)
					{
						var dict = new Dictionary<string, SolidColorBrush>();
						foreach (var milarenColor in palette)
						{
							// A repeated name overwrites the earlier entry, so the last one in the
							// resource wins.
							dict[milarenColor.Name] = milarenColor.Brush;
						}

						MilarenBlueBrush = dict["milaren-blue"];
						MilarenBannerBlueBrush = dict["milaren-blue-20"];
						MilarenLightBannerBlueBrush = dict["milaren-blue-10"];
						MilarenGrayBrush = dict["milaren-gray"];
						MilarenLightGrayBrush = dict["milaren-gray-80"];
						MilarenLighterGrayBrush = dict["milaren-gray-20"];
						MilarenYellorange = dict["yellorange"];
						MilarenWhite = dict["white"];
						ListViewItemHoverBgColor = dict["grimace-05"];
						ListViewItemSelectedBgColor = dict["grimace-10"];
					}
				}
			}
			catch (Exception ex)
			{
				// Swallowing the exception lets type initialization finish, so later reads of
				// Palette get null brushes instead of a type initialization failure.
				Shared.Logger.LogException(
					Shared.Logger.LogLevel.Fatal, ex);
			}
		}

		#endregion
	}
}
