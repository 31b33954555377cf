/*
 * Read-only pair of a return code and a list of child item infos, built either directly or from a
 * BelleLin result.
 */
using System.Collections.Generic;

namespace GalvaRia.Model
{
	public sealed class FolderChildrenResults
	{
		public FolderChildrenResults(FolderChildrenReturnCode returnCode, List<BelleLin.ItemInfo> results)
		{
			ReturnCode = returnCode;
			Results = results;
		}

		public FolderChildrenResults(BelleLin.FolderChildrenResults results)
		{
			ReturnCode = Enums.Convert(results.Code);
			// The BelleLin code is converted, and its results are copied into a new list so later
			// changes to the source do not show here.
			Results = new List<BelleLin.ItemInfo>(results.Results);
		}

		public List<BelleLin.ItemInfo> Results { get; }
		public FolderChildrenReturnCode ReturnCode { get; }
	}
}
