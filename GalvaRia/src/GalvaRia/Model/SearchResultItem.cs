/*
 * Builds a display model for one search hit. The main constructor turns raw service fields
 * (Unix-epoch seconds, a byte count, user names and a folder path) into localized display strings
 * and icon names. The busy constructor makes a placeholder row with epoch dates. Only IsHidden and
 * PreviewImage change afterward, and each raises property-change notifications so bound views
 * refresh. A non-null shared-link string alone marks the item as reachable only through a link,
 * which switches its description, type icon and default action text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media;

namespace GalvaRia.Model
{
  public sealed class SearchResultItem : ListItem
  {
    /// <summary>
    /// Unix epoch in UTC. Constructor timestamps are seconds added to it, so 86400 gives one day
    /// later, which is then converted to local time.
    /// </summary>
    static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// A raw user value that GetName treats like a blank name and replaces with the localized
    /// anonymous label.
    /// </summary>
    const string AnonymousUserName = "Anonymous User";

    ImageSource previewImage;
    bool isHidden;

    /// <summary>
    /// Placeholder row with no ID or name. Its dates are fixed at the epoch and shown without
    /// local-time conversion, and BusyProcessed starts false.
    /// </summary>
    internal SearchResultItem(bool busy)
    {
      CreateDate = Epoch;
      ModifiedDate = Epoch;
      CreateDateDisplay = Epoch.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture);
      ModifiedDateDisplay = Epoch.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture);
      Busy = busy;
      BusyProcessed = false;
    }

    internal SearchResultItem(
      ItemIdentifier id, string name, string parentName,
      List<string> collectionPath, List<ItemIdentifier> pathIds, string parentId,
      long createdDate, long modifiedDate, long size, string owner,
      string creator, string modifier, bool isHidden, string accessibleViaSharedLink)
    {
      // This mutates the caller's list: the sync root's folder name becomes the first path
      // segment, so ["a","b"] with root "C:\Users\x\Milaren" becomes "Milaren/a/b".
      if(!string.IsNullOrEmpty(EngineFeatures.Features?.MilarenRootPath)) collectionPath.Insert(0, Path.GetFileName(EngineFeatures.Features.MilarenRootPath));
      // Set first because IsAccessibleViaSharedLinkOnly reads it, and the description, icons and
      // action text below all depend on it.
      SharedLinkForItemsAccessibleViaSharedLinkOnly = accessibleViaSharedLink;

      Busy = false;
      ID = id;
      ItemTooltip = Name = name;
      ParentName = string.IsNullOrEmpty(parentName) ? Properties.Resources.AllFilesName : parentName;
      // Joins the path segments with '/', so ["a","b"] gives "a/b". Shared-link-only items show a
      // fixed label instead and get no description tooltip.
      Description = this.IsAccessibleViaSharedLinkOnly ? Properties.Resources.SharedLinkName : string.Join(Path.AltDirectorySeparatorChar.ToString(), collectionPath);
      DescriptionTooltip = this.IsAccessibleViaSharedLinkOnly ? null : Description;
      CreateDate = Epoch.AddSeconds(createdDate).ToLocalTime();
      ModifiedDate = Epoch.AddSeconds(modifiedDate).ToLocalTime();
      CreateDateDisplay = CreateDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture);
      ModifiedDateDisplay = ModifiedDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture);
      Size = size.ToSizeString();
      Owner = GetName(owner);
      Creator = GetName(creator);
      Modifier = GetName(modifier);
      IsHidden = isHidden;
      StatusIconSourceName =  isHidden ? "SearchItemHidden" : null;
      TypeIconSourceName = this.IsAccessibleViaSharedLinkOnly ? "SearchItemAccessibleViaSharedLinkOnly" : null;
      PathIds = pathIds;
      ParentId = parentId;
      // For shared-link-only items the tooltip is the formatted view-on-website text, and the
      // visible action text prefixes it with " - ". For all other items both values end up null.
      DefaultActionTextTooltip = this.IsAccessibleViaSharedLinkOnly ? string.Format(Properties.Resources.ContextMenuViewOnMilaren, Properties.Resources.WebsiteName) : null;
      DefaultActionText = this.IsAccessibleViaSharedLinkOnly ? $" - { DefaultActionTextTooltip }" : DefaultActionTextTooltip;
      StatusIconTooltip = isHidden ? Properties.Resources.PreviewItemHidden : null;
    }

    /// <summary>
    /// Null, empty or whitespace-only input, or the literal anonymous constant, maps to the
    /// localized anonymous name. Any other value passes through unchanged.
    /// </summary>
    static string GetName(string name) => string.IsNullOrWhiteSpace(name) || name == AnonymousUserName ? Properties.Resources.AnonymousUserName : name;

    public string ParentName { get; }
    public DateTime CreateDate { get; }
    public DateTime ModifiedDate { get; }
    public string CreateDateDisplay { get; }
    public string ModifiedDateDisplay { get; }
    public string Size { get; }
    public string Owner { get; }
    public string Creator { get; }
    public string Modifier { get; }
    public bool IsHidden
    {
      get => isHidden;
      // Acts only on a real change, so assigning the same value raises no notifications. The
      // status icon and its tooltip are always updated together with the flag.
      internal set
      {
        if (isHidden != value)
        {
          isHidden = value;
          this.StatusIconSourceName = value ? "SearchItemHidden" : null;
          this.StatusIconTooltip = value ? Properties.Resources.PreviewItemHidden : null;
          OnPropertyChanged(nameof(IsHidden));
          OnPropertyChanged(nameof(StatusIconSourceName));
          OnPropertyChanged(nameof(StatusIconTooltip));
        }
      }
    }

    public List<ItemIdentifier> PathIds { get; }
    public string ParentId { get; }
    public string SharedLinkForItemsAccessibleViaSharedLinkOnly { get; }
    /// <summary>
    /// Any non-null link string, including an empty one, counts as shared-link-only.
    /// </summary>
    public bool IsAccessibleViaSharedLinkOnly => this.SharedLinkForItemsAccessibleViaSharedLinkOnly != null;

    public bool IsFolder() => ID.IType == ItemIdentifier.ItemType.Folder;
    public bool IsFile() => ID.IType == ItemIdentifier.ItemType.File;

    public ImageSource PreviewImage
    {
      get => previewImage;
      set
      {
        // Assigning the same image again is ignored, so no notification is raised.
        if (previewImage == value) return;
        previewImage = value;
        OnPropertyChanged(nameof(PreviewImage));
      }
    }

    internal bool BusyProcessed { get; set; }
  }
}
