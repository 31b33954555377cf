/*
 * Turns a problem with one item, given as a path and a list of Reason values, into a list entry
 * with a display name, a description, a tooltip and a help link. The constructor stores the
 * identifier, path and reasons. GenerateDescription then takes the first reason and sets both the
 * description text and a private help anchor, which GetUrl later turns into a link. Enums.Convert
 * maps incoming BelleLin.ProblemItemReason values onto the local Reason enum, and it throws for
 * any value it has no case for. The ImproveUploadFailureExperienceEnabled feature flag is read
 * during construction and selects alternate description texts, how Name and ParentFolder are
 * built, and whether IsUploadProblemItem is computed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using GalvaRia.Source;
using Shared;
using Shared.UI;

namespace GalvaRia.Model
{
    /// <summary>
    /// Each instance pairs one item with the ordered reasons it failed. Only the first reason
    /// drives the description and link, while the whole list counts toward IsUploadProblemItem. The
    /// constructor must assign ID, Reasons and FullPath before GenerateDescription reads them, and
    /// it does so in that order.
    /// </summary>
    public class ProblemItem : ListItem
    {
        #region Enums

        /// <summary>
        /// The client-side mirror of BelleLin.ProblemItemReason. Every member needs a case in
        /// Enums.Convert and in GenerateDescription, or that code throws
        /// InvalidEnumArgumentException for it.
        /// </summary>
        public enum Reason
        {
            /// <summary>
            /// None maps to an empty description and an empty anchor, so GetUrl returns the general
            /// help section for it.
            /// </summary>
            None,
            PermissionErrorCannotMoveItem,
            ReadonlyMoveRecoveryFailureOpenFileHandle,
            ReadonlyMoveRecoveryFailureSourceParentDeleted,
            PermissionErrorCannotRenameItem,
            ReadonlyRenameRecoveryFailureOpenFileHandle,
            ReadonlyEditRecoveryFailureOpenFileHandle,
            PermissionErrorCannotUploadItem,
            AccessExceptionEKM,
            CannotMakeCollaboratedSubfolderPrivate,
            CannotMakeCollaboratedSubfolderPrivateMoveRecoveryFailureSourceParentDeleted,
            DependencyFailed,
            ItemDeleted,
            ItemLocked,
            ItemLockedLocally,
            ItemLockedAgainstDownloads,
            ItemNameInUse,
            FolderNotEmpty,
            LegacyPackageDownloadDisabled,
            LegacyPackageNeedsConversion,
            NetworkError,
            PackageDownloadDisabled,
            PackageUploadDisabled,
            ParentItemDeleted,
            TreeLoop,
            TreeLoopMoveRecoveryFailureSourceParentDeleted,
            PermissionError,
            QuotaExceeded,
            QuotaExceededForFreeUser,
            RetryAfter,
            TooLarge,
            TooLargeForFreeUser,
            TransitionFolderToPackageNotAllowed,
            TransitionPackageToFolderNotAllowed,
            Unknown,
            UnsupportedName,
            UnsupportedType,
            WebOnlyDocument,
            ItemNotReady,
            VersionMismatchAfterLocalEditOfLockedFile,
            DownloadErrorUnknown,
            HDCapReached,
            PermissionErrorExclusiveFileHandle,
            ConnectionError,
            Timeout,
            UnexpectedSize,
            Offline,
            PermissionErrorForbiddenByShieldClassificationPolicy,
            PermissionErrorForbiddenByShieldMaliciousContentPolicy,
            PermissionErrorForbiddenByUnknownPolicy,
            ShieldClassificationPolicyMoveRecoveryFailureOpenFileHandle,
            ShieldClassificationPolicyMoveRecoveryFailureSourceParentDeleted,
            ShieldMaliciousPolicyMoveRecoveryFailureOpenFileHandle,
            ShieldMaliciousPolicyMoveRecoveryFailureSourceParentDeleted,
            UnknownPolicyMoveRecoveryFailureOpenFileHandle,
            UnknownPolicyMoveRecoveryFailureSourceParentDeleted,
            CopyForbiddenByShieldClassificationPolicy,
            CopyForbiddenByShieldMaliciousPolicy,
            CopyForbiddenByUnknownPolicy,
            GSuiteLocalCreateEditForbidden,
            UnsupportedItemLocalCreateEditForbidden,
            InformationBarrierPolicy,
            InformationBarrierPolicyCannotUploadItem,
            InformationBarrierPolicyCannotCopyItem,
            InformationBarrierPolicyMoveRecoveryFailureSourceParentDeleted,
            GSuiteLocalRenameForbidden,
            UnsupportedItemLocalRenameForbidden,
            UserConsentRequiredToDeleteItem,
            UserConsentRequiredToMoveItem,
            UserConsentRequiredToUploadLargeFile,
            LargeFileUploadDeclined,
            MoveLargeFolderRejectionFailedOpenFileHandle,
            MoveLargeFolderRejectionFailedSourceParentDeleted,
            MoveLargeFolderRejectionFailed,
            MoveRejectionFailedOpenFileHandle,
            MoveRejectionFailedSourceParentDeleted,
            MoveRejectionFailed,
            FolderRedirectionRemoteOpDenied,
        }

        /// <summary>
        /// Callers reach the conversion as ProblemItem.Enums.Convert; the class holds no state.
        /// </summary>
        public static class Enums
        {
            /// <summary>
            /// Maps each incoming value to the Reason of the same name by an explicit case rather
            /// than a numeric cast, so the two enums do not need matching numeric values or member
            /// order. A value with no case, such as one added to the source enum but not here, is
            /// logged and rejected with InvalidEnumArgumentException.
            /// </summary>
            public static Reason Convert(BelleLin.ProblemItemReason value)
            {
                switch (value)
                {
                    case BelleLin.ProblemItemReason.PermissionErrorCannotMoveItem:
                        return Reason.PermissionErrorCannotMoveItem;
                    case BelleLin.ProblemItemReason.ReadonlyMoveRecoveryFailureOpenFileHandle:
                        return Reason.ReadonlyMoveRecoveryFailureOpenFileHandle;
                    case BelleLin.ProblemItemReason.ReadonlyMoveRecoveryFailureSourceParentDeleted:
                        return Reason.ReadonlyMoveRecoveryFailureSourceParentDeleted;
                    case BelleLin.ProblemItemReason.PermissionErrorCannotRenameItem:
                        return Reason.PermissionErrorCannotRenameItem;
                    case BelleLin.ProblemItemReason.ReadonlyRenameRecoveryFailureOpenFileHandle:
                        return Reason.ReadonlyRenameRecoveryFailureOpenFileHandle;
                    case BelleLin.ProblemItemReason.ReadonlyEditRecoveryFailureOpenFileHandle:
                        return Reason.ReadonlyEditRecoveryFailureOpenFileHandle;
                    case BelleLin.ProblemItemReason.PermissionErrorCannotUploadItem:
                        return Reason.PermissionErrorCannotUploadItem;
                    case BelleLin.ProblemItemReason.AccessExceptionEKM:
                        return Reason.AccessExceptionEKM;
                    case BelleLin.ProblemItemReason.CannotMakeCollaboratedSubfolderPrivate:
                        return Reason.CannotMakeCollaboratedSubfolderPrivate;
                    case BelleLin.ProblemItemReason.CannotMakeCollaboratedSubfolderPrivateMoveRecoveryFailureSourceParentDeleted:
                        return Reason.CannotMakeCollaboratedSubfolderPrivateMoveRecoveryFailureSourceParentDeleted;
                    case BelleLin.ProblemItemReason.DependencyFailed:
                        return Reason.DependencyFailed;
                    case BelleLin.ProblemItemReason.ItemDeleted:
                        return Reason.ItemDeleted;
                    case BelleLin.ProblemItemReason.ItemLocked:
                        return Reason.ItemLocked;
                    case BelleLin.ProblemItemReason.ItemLockedLocally:
                        return Reason.ItemLockedLocally;
                    case BelleLin.ProblemItemReason.ItemLockedAgainstDownloads:
                        return Reason.ItemLockedAgainstDownloads;
                    case BelleLin.ProblemItemReason.ItemNameInUse:
                        return Reason.ItemNameInUse;
                    case BelleLin.ProblemItemReason.FolderNotEmpty:
                        return Reason.FolderNotEmpty;
                    case BelleLin.ProblemItemReason.LegacyPackageDownloadDisabled:
                        return Reason.LegacyPackageDownloadDisabled;
                    case BelleLin.ProblemItemReason.NetworkError:
                        return Reason.NetworkError;
                    case BelleLin.ProblemItemReason.PackageDownloadDisabled:
                        return Reason.PackageDownloadDisabled;
                    case BelleLin.ProblemItemReason.PackageUploadDisabled:
                        return Reason.PackageUploadDisabled;
                    // This case is out of declaration order; case order in a switch has no effect
                    // on which branch matches, so it can sit anywhere.
                    case BelleLin.ProblemItemReason.LegacyPackageNeedsConversion:
                        return Reason.LegacyPackageNeedsConversion;
                    case BelleLin.ProblemItemReason.ParentItemDeleted:
                        return Reason.ParentItemDeleted;
                    case BelleLin.ProblemItemReason.TreeLoop:
                        return Reason.TreeLoop;
                    case BelleLin.ProblemItemReason.TreeLoopMoveRecoveryFailureSourceParentDeleted:
                        return Reason.TreeLoopMoveRecoveryFailureSourceParentDeleted;
                    case BelleLin.ProblemItemReason.PermissionError:
                        return Reason.PermissionError;
                    case BelleLin.ProblemItemReason.QuotaExceeded:
                        return Reason.QuotaExceeded;
                    case BelleLin.ProblemItemReason.QuotaExceededForFreeUser:
                        return Reason.QuotaExceededForFreeUser;
                    case BelleLin.ProblemItemReason.RetryAfter:
                        return Reason.RetryAfter;
                    case BelleLin.ProblemItemReason.TooLarge:
                        return Reason.TooLarge;
                    case BelleLin.ProblemItemReason.TooLargeForFreeUser:
                        return Reason.TooLargeForFreeUser;
                    case BelleLin.ProblemItemReason.TransitionFolderToPackageNotAllowed:
                        return Reason.TransitionFolderToPackageNotAllowed;
                    case BelleLin.ProblemItemReason.TransitionPackageToFolderNotAllowed:
                        return Reason.TransitionPackageToFolderNotAllowed;
                    case BelleLin.ProblemItemReason.Unknown:
                        return Reason.Unknown;
                    case BelleLin.ProblemItemReason.UnsupportedName:
                        return Reason.UnsupportedName;
                    case BelleLin.ProblemItemReason.UnsupportedType:
                        return Reason.UnsupportedType;
                    case BelleLin.ProblemItemReason.WebOnlyDocument:
                        return Reason.WebOnlyDocument;
                    case BelleLin.ProblemItemReason.ItemNotReady:
                        return Reason.ItemNotReady;
                    case BelleLin.ProblemItemReason.VersionMismatchAfterLocalEditOfLockedFile:
                        return Reason.VersionMismatchAfterLocalEditOfLockedFile;
                    case BelleLin.ProblemItemReason.DownloadErrorUnknown:
                        return Reason.DownloadErrorUnknown;
                    case BelleLin.ProblemItemReason.HDCapReached:
                        return Reason.HDCapReached;
                    case BelleLin.ProblemItemReason.ConnectionError:
                        return Reason.ConnectionError;
                    case BelleLin.ProblemItemReason.Timeout:
                        return Reason.Timeout;
                    case BelleLin.ProblemItemReason.Offline:
                        return Reason.Offline;
                    case BelleLin.ProblemItemReason.UnexpectedSize:
                        return Reason.UnexpectedSize;
                    case BelleLin.ProblemItemReason.PermissionErrorExclusiveFileHandle:
                        return Reason.PermissionErrorExclusiveFileHandle;
                    case BelleLin.ProblemItemReason.PermissionErrorForbiddenByShieldClassificationPolicy:
                        return Reason.PermissionErrorForbiddenByShieldClassificationPolicy;
                    case BelleLin.ProblemItemReason.PermissionErrorForbiddenByShieldMaliciousContentPolicy:
                        return Reason.PermissionErrorForbiddenByShieldMaliciousContentPolicy;
                    case BelleLin.ProblemItemReason.PermissionErrorForbiddenByUnknownPolicy:
                        return Reason.PermissionErrorForbiddenByUnknownPolicy;
                    case BelleLin.ProblemItemReason.ShieldClassificationPolicyMoveRecoveryFailureOpenFileHandle:
                        return Reason.ShieldClassificationPolicyMoveRecoveryFailureOpenFileHandle;
                    case BelleLin.ProblemItemReason.ShieldClassificationPolicyMoveRecoveryFailureSourceParentDeleted:
                        return Reason.ShieldClassificationPolicyMoveRecoveryFailureSourceParentDeleted;
                    case BelleLin.ProblemItemReason.ShieldMaliciousPolicyMoveRecoveryFailureOpenFileHandle:
                        return Reason.ShieldMaliciousPolicyMoveRecoveryFailureOpenFileHandle;
                    case BelleLin.ProblemItemReason.ShieldMaliciousPolicyMoveRecoveryFailureSourceParentDeleted:
                        return Reason.ShieldMaliciousPolicyMoveRecoveryFailureSourceParentDeleted;
                    case BelleLin.ProblemItemReason.UnknownPolicyMoveRecoveryFailureOpenFileHandle:
                        return Reason.UnknownPolicyMoveRecoveryFailureOpenFileHandle;
                    case BelleLin.ProblemItemReason.UnknownPolicyMoveRecoveryFailureSourceParentDeleted:
                        return Reason.UnknownPolicyMoveRecoveryFailureSourceParentDeleted;
                    case BelleLin.ProblemItemReason.CopyForbiddenByShieldClassificationPolicy:
                        return Reason.CopyForbiddenByShieldClassificationPolicy;
                    case BelleLin.ProblemItemReason.CopyForbiddenByShieldMaliciousPolicy:
                        return Reason.CopyForbiddenByShieldMaliciousPolicy;
                    case BelleLin.ProblemItemReason.CopyForbiddenByUnknownPolicy:
                        return Reason.CopyForbiddenByUnknownPolicy;
                    case BelleLin.ProblemItemReason.GSuiteLocalCreateEditForbidden:
                        return Reason.GSuiteLocalCreateEditForbidden;
                    case BelleLin.ProblemItemReason.UnsupportedItemLocalCreateEditForbidden:
                        return Reason.UnsupportedItemLocalCreateEditForbidden;
                    case BelleLin.ProblemItemReason.InformationBarrierPolicy:
                        return Reason.InformationBarrierPolicy;
                    case BelleLin.ProblemItemReason.InformationBarrierPolicyCannotUploadItem:
                        return Reason.InformationBarrierPolicyCannotUploadItem;
                    case BelleLin.ProblemItemReason.InformationBarrierPolicyCannotCopyItem:
                        return Reason.InformationBarrierPolicyCannotCopyItem;
                    case BelleLin.ProblemItemReason.InformationBarrierPolicyMoveRecoveryFailureSourceParentDeleted:
                        return Reason.InformationBarrierPolicyMoveRecoveryFailureSourceParentDeleted;
                    case BelleLin.ProblemItemReason.GSuiteLocalRenameForbidden:
                        return Reason.GSuiteLocalRenameForbidden;
                    case BelleLin.ProblemItemReason.UnsupportedItemLocalRenameForbidden:
                        return Reason.UnsupportedItemLocalRenameForbidden;
                    case BelleLin.ProblemItemReason.UserConsentRequiredToDeleteItem:
                        return Reason.UserConsentRequiredToDeleteItem;
                    case BelleLin.ProblemItemReason.UserConsentRequiredToMoveItem:
                        return Reason.UserConsentRequiredToMoveItem;
                    case BelleLin.ProblemItemReason.UserConsentRequiredToUploadLargeFile:
                        return Reason.UserConsentRequiredToUploadLargeFile;
                    case BelleLin.ProblemItemReason.LargeFileUploadDeclined:
                        return Reason.LargeFileUploadDeclined;
                    case BelleLin.ProblemItemReason.MoveLargeFolderRejectionFailedOpenFileHandle:
                        return Reason.MoveLargeFolderRejectionFailedOpenFileHandle;
                    case BelleLin.ProblemItemReason.MoveLargeFolderRejectionFailedSourceParentDeleted:
                        return Reason.MoveLargeFolderRejectionFailedSourceParentDeleted;
                    case BelleLin.ProblemItemReason.MoveLargeFolderRejectionFailed:
                        return Reason.MoveLargeFolderRejectionFailed;
                    case BelleLin.ProblemItemReason.MoveRejectionFailedOpenFileHandle:
                        return Reason.MoveRejectionFailedOpenFileHandle;
                    case BelleLin.ProblemItemReason.MoveRejectionFailedSourceParentDeleted:
                        return Reason.MoveRejectionFailedSourceParentDeleted;
                    case BelleLin.ProblemItemReason.MoveRejectionFailed:
                        return Reason.MoveRejectionFailed;
                    case BelleLin.ProblemItemReason.FolderRedirectionRemoteOpDenied:
                        return Reason.FolderRedirectionRemoteOpDenied;

                    // None is listed last but converts like the rest; GenerateDescription treats
                    // it as "no text".
                    case BelleLin.ProblemItemReason.None:
                        return Reason.None;

                    // Reached by any value without a case, including an integer cast to the enum
                    // that names no member. The value is logged before the throw, and nothing here
                    // catches the exception, so it goes to whoever called Convert.
                    default:
                        Logger.Error($"Bad enum - value: {value}");
                        throw new InvalidEnumArgumentException();
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set during construction by GenerateDescription or GenerateUnsupportedNameDescription,
        /// and read only by GetUrl. It starts empty, and an empty value makes GetUrl return the
        /// general help section.
        /// </summary>
        private string UrlAnchor { get; set; } = string.Empty;

        /// <summary>
        /// Holds the caller's list as given, which may be null or empty. The first element decides
        /// the description, and every element is checked when IsUploadProblemItem is computed.
        /// </summary>
        public List<Reason> Reasons { get; }
        /// <summary>
        /// This is the same list object passed to the constructor. The constructor's edits to path
        /// (adding the Unknown placeholder or inserting the root folder name) therefore appear here
        /// and in the caller's list too.
        /// </summary>
        public List<string> FullPath { get; }
        /// <summary>
        /// Stays empty unless the upload-failure flag is on at construction. In that case it takes
        /// the caller's parent folder or, when that is null or empty, the CompanyName resource.
        /// </summary>
        public string ParentFolder { get; protected set; } = string.Empty;

        /// <summary>
        /// Builds the help link from UrlAnchor. Three anchors map to their own fixed targets. Any
        /// other non-empty anchor is appended as a fragment to the general error-notification
        /// article, and an empty anchor yields the general help section. For example, QuotaExceeded
        /// sets "bfdquota", which is not special, so the link is the article address ending in
        /// "#bfdquota". QuotaExceededForFreeUser sets "upgradeaccount" and gets
        /// WebAppConfig.MilarenAccountUpgradeUrl instead.
        /// </summary>
        public string GetUrl()
        {
            //special cases
            if (UrlAnchor == "informationbarrier")
            {
                return "https://support.example/articles/information-barriers";
            }
            // Only FolderRedirectionRemoteOpDenied sets this anchor; the information-barrier
            // anchor above is shared by all four information-barrier reasons.
            if (UrlAnchor == "folderredirection")
            {
                return "https://support.example/articles/file-management-errors#folderredirection";
            }
            if (UrlAnchor == "upgradeaccount")
            {
                // TooLargeForFreeUser and QuotaExceededForFreeUser are the two reasons that set
                // this anchor. Their target comes from configuration rather than from a fixed
                // string.
                return WebAppConfig.MilarenAccountUpgradeUrl;
            }

            // The special anchors above are non-empty too, so they must be tested before this
            // check. Otherwise they would be turned into fragments on the generic article.
            if (!string.IsNullOrEmpty(UrlAnchor))
            {
                return $"https://support.example/articles/error-notifications#{UrlAnchor}";
            }

            // Reached for Reason.None and for each case that sets UrlAnchor to string.Empty, such
            // as the package, consent, move-rejection and several policy reasons.
            return "https://support.example/sections/help";
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The order of steps matters. ID, Reasons and FullPath are assigned and HasInfo is set
        /// before GenerateDescription runs, because that method reads ID for PermissionError,
        /// FullPath for UnsupportedName and HasInfo for the tooltip. The path edits in the flag
        /// branches come after it, so the unsupported-name check sees the path as passed, without
        /// the placeholder or the root folder name.
        /// </summary>
        public ProblemItem(ItemIdentifier id, string parentFolder, List<string> path, List<Reason> reasons)
        {
            // A null path becomes a one-element list holding the Unknown resource, so FullPath,
            // Name and the unsupported-name check never work on null. The id is logged so the bad
            // input can be traced.
            if (path == null)
            {
                Logger.Warning($"Problem item null path - id: {id}");
                path = new List<string> { Properties.Resources.Unknown };
            }

            ID = id;
            // The reasons list may be null or empty. GenerateDescription then falls back to
            // Reason.Unknown, and IsUploadProblemItem is then false when the feature is on.
            Reasons = reasons;
            FullPath = path;
            HasInfo = true;

            // Can throw InvalidEnumArgumentException when the first reason has no case, and the
            // exception then leaves the constructor.
            GenerateDescription();

            // Comparing with true treats a null Features object as the flag being off, so the else
            // branch runs when features are not loaded.
            if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled == true)
            {
                // An empty list gets the Unknown placeholder so that path.Last() below cannot
                // throw on an empty sequence. Because path and FullPath are one list, the
                // placeholder also shows in FullPath.
                if (path.Count == 0) 
                {
                    path.Add(Properties.Resources.Unknown);
                }
                // Shows only the final segment, with the folder context carried separately in
                // ParentFolder. For example, path ["Docs", "report.txt"] gives both Name and the
                // tooltip "report.txt".
                ItemTooltip = Name = path.Last();

                if (String.IsNullOrEmpty(parentFolder))
                {
                    parentFolder = Properties.Resources.CompanyName;
                }
                ParentFolder = parentFolder;

                // True only when the item is not on the Milaren file system and at least one
                // reason anywhere in the list, not just the first, is an upload-type reason. On a
                // local item, reasons [Unknown, TooLarge] give the Unknown description, yet
                // IsUploadProblemItem is true. A null list gives false.
                IsUploadProblemItem = !IsRemote && Reasons != null && Reasons.Intersect(UploadProblemItemsTypes).Any();
            }
            else
            { 
                // When a root path is configured, its last component is put in front of the
                // segments. This Insert changes the caller's list and FullPath as well. If the
                // root path ends in a separator, Path.GetFileName returns an empty string and the
                // joined name starts with '/'.
                if (!String.IsNullOrEmpty(EngineFeatures.Features?.MilarenRootPath))
                {
                    path.Insert(0, Path.GetFileName(EngineFeatures.Features.MilarenRootPath));
                }
                // Joins all segments with '/', which is Path.AltDirectorySeparatorChar on Windows
                // and Unix. For example, a root folder "Sync" and path ["Docs", "a.txt"] give
                // "Sync/Docs/a.txt". An empty path with no root configured gives an empty Name.
                ItemTooltip = Name = String.Join(Path.AltDirectorySeparatorChar.ToString(), path);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Chooses one reason, the first in Reasons, sets UrlAnchor and Description for it, then
        /// fills DescriptionTooltip. Some cases vary the text by the upload-failure flag, and
        /// PermissionError varies both the anchor and the text by file system. Null or empty
        /// Reasons fall back to Unknown: null?.Count yields a null int?, and comparing null with 0
        /// using &gt; is false.
        /// </summary>
        private void GenerateDescription()
        {
            Reason reason = Reasons?.Count > 0 ? Reasons.First() : Reason.Unknown;

            switch (reason)
            {
                // No text and no anchor; GetUrl then falls back to the general help section.
                case Reason.None:
                    UrlAnchor = string.Empty;
                    Description = string.Empty;
                    break;

                // Shares its anchor with PermissionErrorCannotRenameItem below, so both link to
                // the same help fragment.
                case Reason.PermissionErrorCannotMoveItem:
                    UrlAnchor = "romoverenamefail";
                    Description = Properties.Resources.ProblemItemReason_PermissionErrorCannotMoveItem;
                    break;

                case Reason.ReadonlyMoveRecoveryFailureOpenFileHandle:
                    UrlAnchor = "romovefailclose";
                    // Cases that need a name inserted pass it to StringUtils.SafeFormat as the
                    // format argument; here that argument is the WebsiteName resource.
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ReadonlyMoveRecoveryFailureOpenFileHandle,
                        Properties.Resources.WebsiteName);
                    break;

                case Reason.ReadonlyMoveRecoveryFailureSourceParentDeleted:
                    UrlAnchor = "romovefaildelete";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ReadonlyMoveRecoveryFailureSourceParentDeleted,
                        Properties.Resources.WebsiteName);
                    break;

                case Reason.PermissionErrorCannotRenameItem:
                    UrlAnchor = "romoverenamefail";
                    Description = Properties.Resources.ProblemItemReason_PermissionErrorCannotRenameItem;
                    break;

                case Reason.ReadonlyRenameRecoveryFailureOpenFileHandle:
                    UrlAnchor = "rorenamerestoreclose";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ReadonlyRenameRecoveryFailureOpenFileHandle,
                        Properties.Resources.WebsiteName);
                    break;

                case Reason.ReadonlyEditRecoveryFailureOpenFileHandle:
                    UrlAnchor = "rouploadfailclose";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ReadonlyEditRecoveryFailureOpenFileHandle,
                        Properties.Resources.WebsiteName);
                    break;

                // The anchor is the same whether or not the flag is on; only the text changes. The
                // flag is read once, at construction, when the text is chosen.
                case Reason.PermissionErrorCannotUploadItem:
                    UrlAnchor = "rouploadfail";
                    if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled == true)
                    {
                        Description = Properties.Resources.ProblemItemReason_PermissionErrorCannotUploadItem_ImprovedDesc;
                    }
                    else
                    {
                        Description = Properties.Resources.ProblemItemReason_PermissionErrorCannotUploadItem;
                    }
                    break;

                // The anchor is the only link target for this reason; no flag or identifier
                // affects it.
                case Reason.AccessExceptionEKM:
                    UrlAnchor = "bfdadminrestricted";
                    Description = Properties.Resources.ProblemItemReason_AccessExceptionEKM;
                    break;

                // Shares its anchor with the following move-recovery variant; only the resource
                // text differs.
                case Reason.CannotMakeCollaboratedSubfolderPrivate:
                    UrlAnchor = "bfdunmovable";
                    Description = Properties.Resources.ProblemItemReason_CannotMakeCollaboratedSubfolderPrivate;
                    break;

                case Reason.CannotMakeCollaboratedSubfolderPrivateMoveRecoveryFailureSourceParentDeleted:
                    UrlAnchor = "bfdunmovable";
                    Description = Properties.Resources.ProblemItemReason_CannotMakeCollaboratedSubfolderPrivateMoveRecoveryFailureSourceParentDeleted;
                    break;

                case Reason.DependencyFailed:
                    UrlAnchor = "bfddependency";
                    Description = Properties.Resources.ProblemItemReason_DependencyFailed;
                    break;

                case Reason.ItemDeleted:
                    UrlAnchor = "bfddeleted";
                    // Both texts take ServiceName as their argument; the flag picks which resource
                    // is formatted.
                    if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled == true)
                    {
                        Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ItemDeleted_ImprovedDesc,
                            Properties.Resources.ServiceName);
                    }
                    else
                    {
                        Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ItemDeleted,
                            Properties.Resources.ServiceName);
                    }
                    break;

                case Reason.ItemLocked:
                    UrlAnchor = "bfdlockbox";
                    // With the flag on, the text is formatted with ServiceName. With it off, the
                    // plain resource is used with no argument.
                    if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled == true)
                    {
                        Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ItemLocked_ImprovedDesc,
                        Properties.Resources.ServiceName);
                    }
                    else
                    {
                        Description = Properties.Resources.ProblemItemReason_ItemLocked;
                    }

                    break;

                // Uses the same anchor as VersionMismatchAfterLocalEditOfLockedFile and
                // PermissionErrorExclusiveFileHandle, so all three link to one fragment.
                case Reason.ItemLockedLocally:
                    UrlAnchor = "bfdlockedlocal";
                    Description = Properties.Resources.ProblemItemReason_ItemLockedLocally;
                    break;

                case Reason.ItemLockedAgainstDownloads:
                    UrlAnchor = "bfdlockeddownloadbox";
                    Description = Properties.Resources.ProblemItemReason_ItemLockedAgainstDownloads;
                    break;

                case Reason.ItemNameInUse:
                    UrlAnchor = "bfdusedname";
                    Description = Properties.Resources.ProblemItemReason_ItemNameInUse;
                    break;

                // The text takes ServiceName as its one argument.
                case Reason.FolderNotEmpty:
                    UrlAnchor = "bfdunsyncedfiles";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_FolderNotEmpty,
                        Properties.Resources.ServiceName);
                    break;

                // This and the other package reasons below set an empty anchor, so their link is
                // the general help section.
                case Reason.LegacyPackageDownloadDisabled:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_LegacyPackageDownloadDisabled,
                        Properties.Resources.ProductName);
                    break;

                case Reason.NetworkError:
                    UrlAnchor = "bfdnetworkerror";
                    Description = Properties.Resources.ProblemItemReason_NetworkError;
                    break;

                case Reason.PackageDownloadDisabled:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_PackageDownloadDisabled,
                        Properties.Resources.ProductName);
                    break;

                case Reason.PackageUploadDisabled:
                    UrlAnchor = string.Empty;
                    Description = Properties.Resources.ProblemItemReason_PackageUploadDisabled;
                    break;

                // Assigns the same resource as PackageUploadDisabled, so the two reasons show
                // identical text.
                case Reason.LegacyPackageNeedsConversion:
                    UrlAnchor = string.Empty;
                    Description = Properties.Resources.ProblemItemReason_PackageUploadDisabled;
                    break;

                // The flag picks between two resources; both are formatted with ServiceName.
                case Reason.ParentItemDeleted:
                    UrlAnchor = "bfdparent";
                    if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled == true)
                    {
                        Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ParentItemDeleted_ImprovedDesc,
                            Properties.Resources.ServiceName);
                    }
                    else
                    {
                        Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ParentItemDeleted,
                            Properties.Resources.ServiceName);
                    }
                    break;

                // Shares its anchor with the move-recovery variant that follows; both texts take
                // ProductName.
                case Reason.TreeLoop:
                    UrlAnchor = "bfdtreeloop";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_TreeLoop,
                        Properties.Resources.ProductName);
                    break;

                case Reason.TreeLoopMoveRecoveryFailureSourceParentDeleted:
                    UrlAnchor = "bfdtreeloop";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_TreeLoopMoveRecoveryFailureSourceParentDeleted,
                        Properties.Resources.ProductName);
                    break;

                // Only this case depends on ID. Items on the Milaren file system get the remote
                // wording and anchor, and every other file system gets the local ones. This is why
                // ID is assigned before GenerateDescription in the constructor.
                case Reason.PermissionError:
                    if (ID.ItemFileSystem == ItemIdentifier.FileSystem.Milaren)
                    {
                        UrlAnchor = "bfdpermission";
                        Description = Properties.Resources.ProblemItemReason_PermissionError_Milaren;
                    }
                    else
                    {
                        UrlAnchor = "bfdlocked";
                        Description = Properties.Resources.ProblemItemReason_PermissionError_Local;
                    }
                    break;

                // The anchor stays the same for both flag states; only the resource changes.
                case Reason.QuotaExceeded:
                    UrlAnchor = "bfdquota";
                    if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled == true)
                    {
                        Description = Properties.Resources.ProblemItemReason_QuotaExceeded_ImprovedDesc;
                    }
                    else
                    {
                        Description = Properties.Resources.ProblemItemReason_QuotaExceeded;
                    }
                    break;

                // This anchor is one of GetUrl's special cases, so the link goes to the account
                // upgrade URL rather than to an article fragment.
                case Reason.QuotaExceededForFreeUser:
                    UrlAnchor = "upgradeaccount";
                    Description = Properties.Resources.ProblemItemReason_QuotaExceededForFreeUser;
                    break;

                // The text takes WebsiteName as its one argument.
                case Reason.RetryAfter:
                    UrlAnchor = "bfdserverbusy";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_RetryAfter,
                        Properties.Resources.WebsiteName);
                    break;

                case Reason.TooLarge:
                    UrlAnchor = "bfdsize";
                    if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled == true)
                    {
                        Description = Properties.Resources.ProblemItemReason_TooLarge_ImprovedDesc;
                    }
                    else
                    {
                        Description = Properties.Resources.ProblemItemReason_TooLarge;
                    }
                    break;

                // Same special anchor as QuotaExceededForFreeUser, so both free-user limits lead
                // to the upgrade link.
                case Reason.TooLargeForFreeUser:
                    UrlAnchor = "upgradeaccount";
                    Description = Properties.Resources.ProblemItemReason_TooLargeForFreeUser;
                    break;

                case Reason.TransitionFolderToPackageNotAllowed:
                    UrlAnchor = "bfdfoldertransition";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_TransitionFolderToPackageNotAllowed,
                        Properties.Resources.ProductName);
                    break;

                // This anchor is not one of GetUrl's special cases, so it becomes a fragment on
                // the generic error article like the others.
                case Reason.TransitionPackageToFolderNotAllowed:
                    UrlAnchor = "package_transition";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_TransitionPackageToFolderNotAllowed,
                        Properties.Resources.ProductName);
                    break;

                // Delegates because the text depends on the characters in the path; the helper
                // sets UrlAnchor as well.
                case Reason.UnsupportedName:
                    GenerateUnsupportedNameDescription();
                    break;

                // The second format argument differs by flag: ServiceName when the flag is on,
                // WebsiteName when it is off. ProductName comes first in both.
                case Reason.UnsupportedType:
                    UrlAnchor = "bfdfiletype";
                    if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled == true)
                    {
                        Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_UnsupportedType_ImprovedDesc,
                            Properties.Resources.ProductName, Properties.Resources.ServiceName);
                    }
                    else 
                    { 
                        Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_UnsupportedType,
                            Properties.Resources.ProductName, Properties.Resources.WebsiteName);
                    }
                    break;

                // Shares its anchor with UnsupportedType, so both link to the same fragment.
                case Reason.WebOnlyDocument:
                    UrlAnchor = "bfdfiletype";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_WebOnlyDocument,
                        Properties.Resources.WebsiteName);
                    break;

                // The empty anchor sends this reason's link to the general help section.
                case Reason.ItemNotReady:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ItemNotReady,
                        Properties.Resources.WebsiteName);
                    break;

                case Reason.VersionMismatchAfterLocalEditOfLockedFile:
                    UrlAnchor = "bfdlockedlocal";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_VersionMismatchAfterLocalEditOfLockedFile,
                        Properties.Resources.WebsiteName);
                    break;

                case Reason.DownloadErrorUnknown:
                    UrlAnchor = "bfddownloadunknown";
                    Description = Properties.Resources.ProblemItemReason_DownloadErrorUnknown;
                    break;

                case Reason.HDCapReached:
                    UrlAnchor = "bfdhdcapreached";
                    Description = Properties.Resources.ProblemItemReason_HDCapReached;
                    break;

                case Reason.PermissionErrorExclusiveFileHandle:
                    UrlAnchor = "bfdlockedlocal";
                    Description = Properties.Resources.ProblemItemReason_PermissionErrorExclusiveFileHandle;
                    break;

                case Reason.ConnectionError:
                    UrlAnchor = "bfdconnectionerror";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_ConnectionError, reason);
                    break;

                case Reason.Offline:
                    UrlAnchor = "bfdoffline";
                    Description = Properties.Resources.ProblemItemReason_Offline;
                    break;

                case Reason.Timeout:
                    UrlAnchor = "bfdtimeout";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_Timeout,
                        Properties.Resources.ProductName);
                    break;

                case Reason.UnexpectedSize:
                    UrlAnchor = "bfdunexpectedsize";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_UnexpectedSize, reason);
                    break;

                // Uses the same anchor as the Milaren branch of PermissionError and as
                // PermissionErrorForbiddenByUnknownPolicy.
                case Reason.PermissionErrorForbiddenByShieldClassificationPolicy:
                    UrlAnchor = "bfdpermission";
                    Description = Properties.Resources.ProblemItemReason_PermissionErrorForbiddenByShieldClassificationPolicy;
                    break;

                case Reason.PermissionErrorForbiddenByShieldMaliciousContentPolicy:
                    UrlAnchor = "bfdmaliciousfile";
                    Description = Properties.Resources.ProblemItemReason_PermissionErrorForbiddenByShieldMaliciousContentPolicy;
                    break;

                case Reason.PermissionErrorForbiddenByUnknownPolicy:
                    UrlAnchor = "bfdpermission";
                    Description = Properties.Resources.ProblemItemReason_PermissionErrorForbiddenByUnknownPolicy;
                    break;

                // The two classification-policy move-recovery reasons have empty anchors, while
                // the two malicious-policy variants below have their own anchors.
                case Reason.ShieldClassificationPolicyMoveRecoveryFailureOpenFileHandle:
                    UrlAnchor = string.Empty;
                    Description = Properties.Resources.ProblemItemReason_ShieldClassificationPolicyMoveRecoveryFailureOpenFileHandle;
                    break;

                case Reason.ShieldClassificationPolicyMoveRecoveryFailureSourceParentDeleted:
                    UrlAnchor = string.Empty;
                    Description = Properties.Resources.ProblemItemReason_ShieldClassificationPolicyMoveRecoveryFailureSourceParentDeleted;
                    break;

                case Reason.ShieldMaliciousPolicyMoveRecoveryFailureOpenFileHandle:
                    UrlAnchor = "bfdmaliciousmoveopenfile";
                    Description = Properties.Resources.ProblemItemReason_ShieldMaliciousPolicyMoveRecoveryFailureOpenFileHandle;
                    break;

                case Reason.ShieldMaliciousPolicyMoveRecoveryFailureSourceParentDeleted:
                    UrlAnchor = "bfdmaliciousmoveparentdeleted";
                    Description = Properties.Resources.ProblemItemReason_ShieldMaliciousPolicyMoveRecoveryFailureSourceParentDeleted;
                    break;

                // Both unknown-policy recovery reasons have empty anchors and take WebsiteName as
                // their text argument.
                case Reason.UnknownPolicyMoveRecoveryFailureOpenFileHandle:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_UnknownPolicyMoveRecoveryFailureOpenFileHandle,
                        Properties.Resources.WebsiteName);
                    break;

                case Reason.UnknownPolicyMoveRecoveryFailureSourceParentDeleted:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_UnknownPolicyMoveRecoveryFailureSourceParentDeleted,
                        Properties.Resources.WebsiteName);
                    break;

                case Reason.CopyForbiddenByShieldClassificationPolicy:
                    UrlAnchor = "bfdclassifiedcopy";
                    Description = Properties.Resources.ProblemItemReason_CopyForbiddenByShieldClassificationPolicy;
                    break;

                case Reason.CopyForbiddenByShieldMaliciousPolicy:
                    UrlAnchor = "bfdmaliciouscopy";
                    Description = Properties.Resources.ProblemItemReason_CopyForbiddenByShieldMaliciousPolicy;
                    break;

                case Reason.CopyForbiddenByUnknownPolicy:
                    UrlAnchor = string.Empty;
                    Description = Properties.Resources.ProblemItemReason_CopyForbiddenByUnknownPolicy;
                    break;

                // The three consent reasons all use an empty anchor and take ServiceName as their
                // argument.
                case Reason.UserConsentRequiredToDeleteItem:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_UserConsentRequiredToDeleteItem,
                        Properties.Resources.ServiceName);
                    break;

                case Reason.UserConsentRequiredToMoveItem:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_UserConsentRequiredToMoveItem,
                        Properties.Resources.ServiceName);
                    break;

                case Reason.UserConsentRequiredToUploadLargeFile:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_UserConsentRequiredToUploadLargeFile,
                        Properties.Resources.ServiceName);
                    break;

                // The text takes ProductName as its argument, unlike the consent reasons above,
                // which take ServiceName.
                case Reason.LargeFileUploadDeclined:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_LargeFileUploadDeclined,
                         Properties.Resources.ProductName);
                    break;

                // The six move-rejection reasons all have empty anchors, so GetUrl falls back to
                // the general help section for each of them.
                case Reason.MoveLargeFolderRejectionFailedOpenFileHandle:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_MoveLargeFolderRejectionFailedOpenFileHandle);
                    break;

                case Reason.MoveLargeFolderRejectionFailedSourceParentDeleted:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_MoveLargeFolderRejectionFailedSourceParentDeleted);
                    break;

                case Reason.MoveLargeFolderRejectionFailed:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_MoveLargeFolderRejectionFailed);
                    break;

                case Reason.MoveRejectionFailedOpenFileHandle:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_MoveRejectionFailedOpenFileHandle);
                    break;

                case Reason.MoveRejectionFailedSourceParentDeleted:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_MoveRejectionFailedSourceParentDeleted);
                    break;

                case Reason.MoveRejectionFailed:
                    UrlAnchor = string.Empty;
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_MoveRejectionFailed);
                    break;

                // Shares its anchor with GSuiteLocalRenameForbidden; both texts take ProductName.
                case Reason.GSuiteLocalCreateEditForbidden:
                    UrlAnchor = "bfdgsuiteerror";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_GSuiteLocalCreateEditForbidden,
                        Properties.Resources.ProductName);
                    break;

                // Shares its anchor with UnsupportedItemLocalRenameForbidden; neither text takes
                // an argument.
                case Reason.UnsupportedItemLocalCreateEditForbidden:
                    UrlAnchor = "bfdblockeditemerror";
                    Description = Properties.Resources.ProblemItemReason_UnsupportedItemLocalCreateEditForbidden;
                    break;

                case Reason.GSuiteLocalRenameForbidden:
                    UrlAnchor = "bfdgsuiteerror";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_GSuiteLocalRenameForbidden,
                        Properties.Resources.ProductName);
                    break;

                case Reason.UnsupportedItemLocalRenameForbidden:
                    UrlAnchor = "bfdblockeditemerror";
                    Description = Properties.Resources.ProblemItemReason_UnsupportedItemLocalRenameForbidden;
                    break;

                // This anchor is one of GetUrl's special cases and maps to a dedicated article
                // fragment instead of the generic one.
                case Reason.FolderRedirectionRemoteOpDenied:
                    UrlAnchor = "folderredirection";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_FolderRedirectionRemoteOpDenied,
                        Properties.Resources.ServiceName);
                    break;

                // Also the fallback when Reasons is null or empty. The text takes ProductName and
                // CompanyName as its two arguments.
                case Reason.Unknown:
                    UrlAnchor = "bfdunknown";
                    Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_Unknown,
                        Properties.Resources.ProductName, Properties.Resources.CompanyName);
                    break;

                // All four information-barrier cases set the same special anchor, so GetUrl sends
                // each of them to the dedicated information-barrier article.
                case Reason.InformationBarrierPolicy:
                    UrlAnchor = "informationbarrier";
                    Description = Properties.Resources.ProblemItemReason_InformationBarrierPolicyCannotUploadItem;
                    break;

                // The only information-barrier reason whose text varies by flag; the flag-on text
                // is formatted with ServiceName.
                case Reason.InformationBarrierPolicyCannotUploadItem:
                    UrlAnchor = "informationbarrier";
                    if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled == true)
                    {
                        Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_InformationBarrierPolicyCannotUploadItem_ImprovedDesc,
                            Properties.Resources.ServiceName);
                    }
                    else
                    {
                        Description = Properties.Resources.ProblemItemReason_InformationBarrierPolicyCannotUploadItem;
                    }
                    break;

                case Reason.InformationBarrierPolicyCannotCopyItem:
                    UrlAnchor = "informationbarrier";
                    Description = Properties.Resources.ProblemItemReason_InformationBarrierPolicyCannotCopyItem;
                    break;

                case Reason.InformationBarrierPolicyMoveRecoveryFailureSourceParentDeleted:
                    UrlAnchor = "informationbarrier";
                    Description = Properties.Resources.ProblemItemReason_InformationBarrierPolicyMoveRecoveryFailureSourceParentDeleted;
                    break;

                // Every Reason member has a case above, so only an integer cast to Reason that
                // names no member reaches this point. Because GenerateDescription runs inside the
                // constructor, the exception stops construction.
                default:
                    Logger.Error($"Bad enum - value: {reason}");
                    throw new InvalidEnumArgumentException();
            }

            // The constructor sets HasInfo before calling this method, so the tooltip uses the
            // info wording. That wording is the tooltip resource formatted with a button label:
            // the more-info button text when the flag is on, and the short info label when it is
            // off. Without HasInfo, the tooltip repeats Description.
            if (HasInfo)
            {
                if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled == true)
                {
                    DescriptionTooltip = StringUtils.SafeFormat(Properties.Resources.ProblemItemDescriptionTooltip,
                        Properties.Resources.ProblemItemMoreInfoButton);
                }
                else
                {
                    DescriptionTooltip = StringUtils.SafeFormat(Properties.Resources.ProblemItemDescriptionTooltip,
                            Properties.Resources.InfoShorthand);
                }
            }
            else
            {
                DescriptionTooltip = Description;
            }
        }

        /// <summary>
        /// Picks one of three texts by checking every segment of FullPath. An invalid file-name
        /// character takes precedence over leading or trailing whitespace, which takes precedence
        /// over the generic text. The anchor is the same for all three. FullPath must already be
        /// assigned, which the constructor does before GenerateDescription.
        /// </summary>
        private void GenerateUnsupportedNameDescription()
        {
            UrlAnchor = "bfdname";

            // The assignment inside Contains overwrites found each time a character is tested, and
            // Any stops at the first match. After a true result, found therefore holds the
            // matching character. When FullPath is empty, Contains never runs and the condition is
            // false, so the initial value is never used.
            char found = ' '; // sentinel

            // The outer Any walks the invalid characters and the inner Any walks the segments, so
            // the reported character is the earliest one in GetInvalidFileNameChars order, not the
            // earliest in the path. For example, on Windows a segment "a:b" contains ':', so the
            // text is formatted with ':'.
            if (Path.GetInvalidFileNameChars().Any(c => FullPath.Any(p => p.Contains(found = c))))
            {
                this.Description = StringUtils.SafeFormat(Properties.Resources.ProblemItemReason_UnsupportedName_BadChar, found);
            }
            else if (FullPath.Any(p => p.Length > p.Trim().Length))
            {
                // Reached when no invalid character is found but some segment has leading or
                // trailing white space. For example, "report.txt " has length 11 but trims to 10,
                // so the condition holds. Trim removes all Unicode white space, not only spaces.
                this.Description = Properties.Resources.ProblemItemReason_UnsupportedName_Spaces;
            }
            else
            {
                // The fallback when the name breaks neither rule checked above, including when
                // FullPath has no segments.
                this.Description = Properties.Resources.ProblemItemReason_UnsupportedName_Other;
            }
        }

        /// <summary>
        /// Assigned only in the constructor's flag-on branch. When the flag is off, it keeps its
        /// default of false whatever the reasons are.
        /// </summary>
        public bool IsUploadProblemItem { get; protected set; }

        /// <summary>
        /// True when the item's identifier is on the Milaren file system. The PermissionError case
        /// in GenerateDescription makes the same test directly on ID.
        /// </summary>
        public bool IsRemote
        {
            get { return (ID.ItemFileSystem == ItemIdentifier.FileSystem.Milaren); }
        }

        /// <summary>
        /// The constructor compares every element of Reasons with this set through Intersect, so
        /// neither the order nor duplicates in Reasons affect the result. Every reason whose
        /// description has a flag-on variant is in this set, alongside single-text reasons such as
        /// NetworkError and ItemNameInUse. The plain InformationBarrierPolicy reason is not in the
        /// set.
        /// </summary>
        private static readonly Reason[] UploadProblemItemsTypes = new[]
        {
            Reason.CopyForbiddenByShieldClassificationPolicy,
            Reason.CopyForbiddenByShieldMaliciousPolicy,
            Reason.CopyForbiddenByUnknownPolicy,
            Reason.InformationBarrierPolicyCannotCopyItem,
            Reason.InformationBarrierPolicyCannotUploadItem,
            Reason.ItemDeleted,
            Reason.ItemNameInUse,
            Reason.ItemLocked,
            Reason.NetworkError,
            Reason.PackageUploadDisabled,
            Reason.ParentItemDeleted,
            Reason.PermissionError,
            Reason.PermissionErrorCannotUploadItem,
            Reason.QuotaExceeded,
            Reason.QuotaExceededForFreeUser,
            Reason.RetryAfter,
            Reason.TooLarge,
            Reason.TooLargeForFreeUser,
            Reason.LargeFileUploadDeclined,
            Reason.UnsupportedName,
            Reason.UnsupportedType,
            Reason.VersionMismatchAfterLocalEditOfLockedFile
        };

        #endregion

    }
}
