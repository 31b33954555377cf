namespace BelleLin
{
  /// <summary>
  /// Each member's number, not its name, crosses the Thrift link as an i32, so the UI and the sync
  /// engine must agree on it. New members go at the end with the next unused number, and existing
  /// numbers are never changed or reused. This applies to every enum in this file.
  /// </summary>
  public enum MetricType
  {
    Count = 0,
    Time = 1,
  }
  
  /// <summary>
  /// A number this build does not define still casts into the enum without error, so a switch over
  /// it falls through to its default branch.
  /// </summary>
  public enum PromptType
  {
    Login = 0,
    ReadonlyEditRecovery = 1,
    ReadonlyEditRecoveryFailureOpenFileHandle = 2,
    ReadonlyMoveRecoveryFailureOpenFileHandle = 3,
    ReadonlyRenameRecoveryFailureOpenFileHandle = 4,
    ReadonlyMoveRecoveryFailureSourceParentDeleted = 5,
    ForbiddenByAccessPolicyMoveRecoveryFailureOpenFileHandle = 6,
    ForbiddenByAccessPolicyMoveRecoveryFailureSourceParentDeleted = 7,
    LogoutTokenExpired = 8,
    AllowlistKextDialogShowInstructionsToAllowlist = 9,
    KextLoadFailed = 10,
    RestartingUpdateFailed = 11,
    RestartingLogoutRebootRequired = 12,
    UnauthorizedDevice = 13,
    SessionStorageFailed = 14,
    RunawayProcessPrompt = 15,
    SyncCleanupFolderRenameFailed = 16,
    DebugPrompt = 17,
    LockFile = 18,
    FileLockedByCollaborator = 19,
    UserIdChanged = 20,
    UserIdAndLoginChanged = 21,
    IgnoredItemPrompt = 22,
    ResetNoPreserveContent = 23,
    ResetPreserveContent = 24,
    MountVolumeChangedPreserveUnsyncedContent = 25,
    UnsyncedContentPreserved = 26,
    CoAuthOnboardingOnCloseFile = 27,
    SendToMilarenSignFailed = 28,
    OpeningDefaultBrowserFailed = 29,
    LargeFolderDeleted = 30,
    LargeFolderMoved = 31,
    CbfsDriverOnArmBasedDevice = 32,
    CfToCbfsRollback = 33,
    ExternalDriveAdminSettingDisabled = 34,
    ItemMovedFromCollaboratedToPrivateFolder = 35,
    ItemMovedToExternallyOwnedFolder = 36,
    MoveAndChangeCollaborators = 37,
    MoveAndTransferOwnership = 38,
    ChangingMilarenMountVolumeSucceeded = 39,
    HideUnhideMFOWarning = 40,
    Share = 41,
    ShareFailed = 42,
    CfCleanupFailed = 43,
    StaleOfficeFile = 44,
    AxCenterUnsupported = 45,
    ApiVersionBlockedUpdateReady = 46,
    ApiVersionBlockedManualDownload = 47,
    OpenWithAppFailed = 48,
    LargeFileUpload = 49,
  }
  
  public enum NotificationType
  {
    NewProblemItems = 0,
    CannotConstructSharingURL = 1,
    CannotConstructWebAppURL = 2,
    ConflictResolved = 3,
    LockUnlock = 4,
    /// <summary>
    /// PromptType.SessionStorageFailed is 14, so an integer cast between the two enums pairs the
    /// wrong members.
    /// </summary>
    SessionStorageFailed = 5,
    ShareLinkCompleted = 6,
    ReadonlyFailure = 7,
    FSOpenFolderFailed = 8,
    CreateBoxnoteFailed = 9,
    CreateBoxcanvasFailed = 10,
    CannotOpenOffline = 11,
    CannotOpenFolderOffline = 12,
    GenericDownloadFailedReachedHDCap = 13,
    SpecificDownloadFailedReachedHDCap = 14,
    ForbiddenByAccessPolicy = 15,
    MacPackageUploadProblemItems = 16,
    LegacyFusePackageUploadProblemItems = 17,
    CannotRetryProblemItemsOffline = 18,
    CannotAccessInsufficientPermission = 19,
    SearchInFolderFailed = 20,
    UploadFailedTooLarge = 21,
    UploadFailedQuotaExceeded = 22,
    GSuiteRenameForbidden = 23,
    RefreshCompleted = 24,
    UnsupportedRenameForbidden = 25,
    UncachedFilesInFolder = 26,
    InformationBarrierPolicy = 27,
    MarkForOfflineNotEnabled = 28,
    MarkForOfflineNotEnabledMultiItem = 29,
    MacUpdateSuccess = 30,
    MacUpdateSuccessAndShowFtux = 31,
    FpeSilentUpdatePending = 32,
    LogsSent = 33,
    SendToMilarenSignInitiated = 34,
    NewUploadProblemItems = 35,
    HideItemInProgress = 36,
    HideItemCompleted = 37,
    HideItemFailed = 38,
    HideItemFailedContextMenu = 39,
    HideItemFailedProblemItem = 40,
    HideItemMultipleFailedProblemItems = 41,
    UnhideItemFailed = 42,
    ConflictWithHiddenItemResolved = 43,
    CollaboratedSubfolderOwnershipChange = 44,
    AskMilarenAiProblemItems = 45,
    HideUnhideFeatureReminder = 46,
    FSOpenFoldersFailedAggregate = 47,
    LoginComplete = 48,
  }
  
  public enum OpenUrlActionType
  {
    LoginProxy = 0,
    Unknown = 1,
    Browser = 2,
    OpenDefaultBrowser = 3,
    ResolveAndOpen = 4,
    UpdateAiFeaturesHelpArticle = 5,
  }
  
  /// <summary>
  /// None (0) is what an unset field reads as, while Unknown (34) is a separate, reported reason.
  /// Several names also appear in PromptType with different numbers, for example
  /// ReadonlyMoveRecoveryFailureOpenFileHandle is 2 here and 3 there. Map between the two by
  /// name, never by casting the integer.
  /// </summary>
  public enum ProblemItemReason
  {
    None = 0,
    PermissionErrorCannotMoveItem = 1,
    ReadonlyMoveRecoveryFailureOpenFileHandle = 2,
    ReadonlyMoveRecoveryFailureSourceParentDeleted = 3,
    PermissionErrorCannotRenameItem = 4,
    ReadonlyRenameRecoveryFailureOpenFileHandle = 5,
    ReadonlyEditRecoveryFailureOpenFileHandle = 6,
    PermissionErrorCannotUploadItem = 7,
    AccessExceptionEKM = 8,
    CannotMakeCollaboratedSubfolderPrivate = 9,
    CannotMakeCollaboratedSubfolderPrivateMoveRecoveryFailureSourceParentDeleted = 10,
    DependencyFailed = 11,
    ItemDeleted = 12,
    ItemLocked = 13,
    ItemLockedLocally = 14,
    ItemLockedAgainstDownloads = 15,
    ItemNameInUse = 16,
    FolderNotEmpty = 17,
    LegacyPackageDownloadDisabled = 18,
    NetworkError = 19,
    PackageDownloadDisabled = 20,
    PackageUploadDisabled = 21,
    LegacyPackageNeedsConversion = 22,
    ParentItemDeleted = 23,
    TreeLoop = 24,
    TreeLoopMoveRecoveryFailureSourceParentDeleted = 25,
    PermissionError = 26,
    QuotaExceeded = 27,
    QuotaExceededForFreeUser = 28,
    RetryAfter = 29,
    TooLarge = 30,
    TooLargeForFreeUser = 31,
    TransitionFolderToPackageNotAllowed = 32,
    TransitionPackageToFolderNotAllowed = 33,
    Unknown = 34,
    UnsupportedName = 35,
    UnsupportedType = 36,
    WebOnlyDocument = 37,
    ItemNotReady = 38,
    VersionMismatchAfterLocalEditOfLockedFile = 39,
    DownloadErrorUnknown = 40,
    HDCapReached = 41,
    PermissionErrorExclusiveFileHandle = 42,
    ConnectionError = 43,
    Offline = 44,
    Timeout = 45,
    UnexpectedSize = 46,
    PermissionErrorForbiddenByShieldClassificationPolicy = 47,
    PermissionErrorForbiddenByShieldMaliciousContentPolicy = 48,
    PermissionErrorForbiddenByUnknownPolicy = 49,
    ShieldClassificationPolicyMoveRecoveryFailureOpenFileHandle = 50,
    ShieldClassificationPolicyMoveRecoveryFailureSourceParentDeleted = 51,
    ShieldMaliciousPolicyMoveRecoveryFailureOpenFileHandle = 52,
    ShieldMaliciousPolicyMoveRecoveryFailureSourceParentDeleted = 53,
    UnknownPolicyMoveRecoveryFailureOpenFileHandle = 54,
    UnknownPolicyMoveRecoveryFailureSourceParentDeleted = 55,
    CopyForbiddenByShieldClassificationPolicy = 56,
    CopyForbiddenByShieldMaliciousPolicy = 57,
    CopyForbiddenByUnknownPolicy = 58,
    GSuiteLocalCreateEditForbidden = 59,
    UnsupportedItemLocalCreateEditForbidden = 60,
    InformationBarrierPolicy = 61,
    InformationBarrierPolicyCannotUploadItem = 62,
    InformationBarrierPolicyCannotCopyItem = 63,
    InformationBarrierPolicyMoveRecoveryFailureSourceParentDeleted = 64,
    GSuiteLocalRenameForbidden = 65,
    UnsupportedItemLocalRenameForbidden = 66,
    UserConsentRequiredToDeleteItem = 67,
    UserConsentRequiredToMoveItem = 68,
    MoveLargeFolderRejectionFailedOpenFileHandle = 69,
    MoveLargeFolderRejectionFailedSourceParentDeleted = 70,
    MoveLargeFolderRejectionFailed = 71,
    MoveRejectionFailedOpenFileHandle = 72,
    MoveRejectionFailedSourceParentDeleted = 73,
    MoveRejectionFailed = 74,
    FolderRedirectionRemoteOpDenied = 75,
    UserConsentRequiredToUploadLargeFile = 76,
    LargeFileUploadDeclined = 77,
  }
  
  /// <summary>
  /// Success is 0, so a result that was never assigned reads as success.
  /// </summary>
  public enum MilarenItemRequestReturnCode
  {
    Success = 0,
    ErrOffline = 1,
    /// <summary>
    /// ErrTimeout is 2 here, 3 in ShellReturnCode and 5 in FolderChildrenReturnCode. The
    /// three return-code enums are not interchangeable by value.
    /// </summary>
    ErrTimeout = 2,
    ErrOther = 3,
  }
  
  /// <summary>
  /// Unlike MilarenItemRequestReturnCode, this enum has ErrInvalidId, ErrWebOnlyDocument and
  /// ErrBadName, so ErrOther moves to 6.
  /// </summary>
  public enum ShellReturnCode
  {
    Success = 0,
    ErrOffline = 1,
    ErrInvalidId = 2,
    ErrTimeout = 3,
    ErrWebOnlyDocument = 4,
    ErrBadName = 5,
    ErrOther = 6,
  }
  
  public enum FileSystem
  {
    Local = 0,
    Milaren = 1,
  }
  
  public enum FolderChildrenReturnCode
  {
    Success = 0,
    ErrOffline = 1,
    ErrOther = 2,
    ItemDeleted = 3,
    ItemNotFound = 4,
    ErrTimeout = 5,
    FolderNotFetched = 6,
  }
  
  /// <summary>
  /// Mixed sits between the other two values in number only. No ordering rule is implied by it.
  /// </summary>
  public enum HiddenState
  {
    NotHidden = 0,
    Mixed = 1,
    Hidden = 2,
  }
  
  public enum ItemInfoErrorCode
  {
    None = 0,
    InvalidItem = 1,
  }
  
  /// <summary>
  /// The default value 0 is File, so an unset type reads as a file.
  /// </summary>
  public enum ItemType
  {
    File = 0,
    Folder = 1,
    Legacy_Package = 2,
    Package = 3,
  }
  
  public enum KnownFolderSyncErrorCode
  {
    None = 0,
    MigrationInterrupted = 1,
    ClaimFailed = 2,
    FolderCreationFailed = 3,
    PollingTimeout = 4,
  }
  
  /// <summary>
  /// There is no "none" member, so a zero value always reads as ExternalDrive. Only read this when
  /// the state is Unavailable.
  /// </summary>
  public enum KnownFolderSyncUnavailableReason
  {
    ExternalDrive = 0,
  }

  /// <summary>
  /// The default value 0 reads as Unavailable.
  /// </summary>
  public enum KnownFolderSyncState
  {
    Unavailable = 0,
    Available = 1,
    Migrating = 2,
    Redirected = 3,
    Error = 4,
  }

  /// <summary>
  /// Enum to track CoAuth setup method.
  /// </summary>
  public enum CoAuthOnboardingSetupMethod
  {
    /// <summary>
    /// Auto provisioning with deep link to office app.
    /// </summary>
    AutoProvisioning = 0,
    /// <summary>
    /// Wait for user to open office file
    /// </summary>
    AutoProvisioningWithManualFollowUpRequired = 1,
    /// <summary>
    /// None
    /// </summary>
    None = 2,
  }
  
  public enum ApplicationStatus
  {
    Idle = 0,
    Busy = 1,
  }
  
  /// <summary>
  /// LoggedIn is 0, so a status that was never set reads as logged in, not logged out.
  /// </summary>
  public enum LoginStatus
  {
    LoggedIn = 0,
    LoggedOut = 1,
  }
  
  /// <summary>
  /// The default value 0 reads as a plain Quit.
  /// </summary>
  public enum QuitReason
  {
    Quit = 0,
    Logout = 1,
    PreserveAndLogout = 2,
    Restart = 3,
  }

  public enum OnlineStatus
  {
    Online = 0,
    Offline = 1,
  }

  public enum SendFeedbackStatus
  {
    kCompressing = 0,
    kSending = 1,
    kComplete = 2,
    kErrOffline = 3,
    kErrOther = 4,
  }

  /// <summary>
  /// The engine also sends a member's name as the "failure_reason" of a ShareFailed prompt, so
  /// the names cross the link there as well as the numbers.
  /// </summary>
  public enum ShareFailureReason
  {
    ShareFailedError = 0,
    NetworkError = 1,
    BlockedApiVersion = 2,
    ItemNotAvailable = 3,
    UnexpectedError = 4,
    WebView2NotAvailable = 5,
    WebView2Failed = 6,
    NoInternetConnection = 7,
    UnknownError = 8,
  }

  public enum PopoverNotificationType
  {
    Canvas = 0,
    CanvasFollowUp = 1,
    CoAuthOnboarding = 2,
    CoAuthOnboardingFollowUp = 3,
    HideUnhide = 4,
    SendToSign = 5,
    Thumbnails = 6,
    Discoverability = 7,
    CloudFiles = 8,
    Share = 9,
    AXCenterInWeb = 10,
  }

  public enum OpenAXCenterEntryPoint
  {
    Context = 0,
  }

  public enum OpenAXCenterPromptType
  {
    Summary = 0,
  }
}
