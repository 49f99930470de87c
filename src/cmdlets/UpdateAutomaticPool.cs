/*
 * Updates an automatic desktop pool by sending an UpdateAutomaticPool request built from the
 * parameters the caller supplied. Every setter raises a matching flag, and ProcessRecord adds only
 * flagged values to a fresh bag, so unspecified settings stay out of the request. BeginProcessing
 * does nothing. The request is built and sent in ProcessRecord, once per pipeline record, because
 * Pool_id can arrive by property name from each piped object. Length limits and Int32 checks run
 * as the bag is built. The first failure writes an error, sets ErrorReported, and stops this
 * record and every later one.
 */
using System;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
[Cmdlet(VerbsData.Update, "AutomaticPool")]
public class UpdateAutomaticPool : ViewCmdlet {
  /// <summary>
  /// Keeps the last bound value across records; the paired flag says whether binding set it for the
  /// current record.
  /// </summary>
  private string paramPool_id;
  /// <summary>
  /// Only this flag is cleared after use. The other flags stay set, so settings given on the
  /// command line go into the request for each piped pool.
  /// </summary>
  private bool setParamPool_id = false;
  private string paramDescription;
  private bool setParamDescription = false;
  private string paramDisplayName;
  private bool setParamDisplayName = false;
  private bool paramDisabled;
  /// <summary>
  /// Disabled is a bool, so this flag is what lets an explicit false be sent instead of being
  /// dropped.
  /// </summary>
  private bool setParamDisabled = false;
  private string paramResourcePoolPath;
  private bool setParamResourcePoolPath = false;
  private string paramTemplatePath;
  private bool setParamTemplatePath = false;
  private string paramDataStorePaths;
  private bool setParamDataStorePaths = false;
  private string paramCustomizationSpecName;
  private bool setParamCustomizationSpecName = false;
  /// <summary>
  /// Counts are held and sent as strings; ProcessRecord only checks that they parse as Int32.
  /// </summary>
  private string paramMinimumCount;
  private bool setParamMinimumCount = false;
  private string paramMaximumCount;
  private bool setParamMaximumCount = false;
  private string paramHeadroomCount;
  private bool setParamHeadroomCount = false;
  private string paramDeletePolicy;
  private bool setParamDeletePolicy = false;
  private string paramDnsSuffix;
  private bool setParamDnsSuffix = false;
  private string paramNamePrefix;
  private bool setParamNamePrefix = false;
  private string paramPowerPolicy;
  private bool setParamPowerPolicy = false;
  private bool paramIsProvisioningEnabled;
  private bool setParamIsProvisioningEnabled = false;
  private bool paramSuspendProvisioningOnError;
  private bool setParamSuspendProvisioningOnError = false;
  private bool paramStartClone;
  private bool setParamStartClone = false;
  private bool paramIsUserResetAllowed;
  private bool setParamIsUserResetAllowed = false;
  private string paramAutoLogoffTime;
  private bool setParamAutoLogoffTime = false;
  private bool paramAllowMultipleSessions;
  private bool setParamAllowMultipleSessions = false;
  private string paramFolderId;
  private bool setParamFolderId = false;
  private string paramDefaultProtocol;
  private bool setParamDefaultProtocol = false;
  private bool paramAllowProtocolOverride;
  private bool setParamAllowProtocolOverride = false;
  private string paramFlashQuality;
  private bool setParamFlashQuality = false;
  private string paramFlashThrottling;
  private bool setParamFlashThrottling = false;
  private string paramNetworkLabelConfigFile;
  private bool setParamNetworkLabelConfigFile = false;
  /// <summary>
  /// Once true, ProcessRecord returns at entry, so after one failed record no further piped pools
  /// are updated.
  /// </summary>
  private bool ErrorReported = false;

  /// <summary>
  /// Binds from a piped object's Pool_id property, which is why the request is built per record
  /// rather than in BeginProcessing.
  /// </summary>
  [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="Unique name used to identify this pool.")]
  public string Pool_id {
    get {
      return paramPool_id;
    }
    set {
      paramPool_id = value;
      setParamPool_id = true;
    }
  }

  [Parameter(HelpMessage="Long description for pool. This description is only shown on the Summary tab for a pool within View Administrator.")]
  public string Description {
    get {
      return paramDescription;
    }
    set {
      paramDescription = value;
      setParamDescription = true;
    }
  }

  [Parameter(HelpMessage="The display name that users see when they connect to View Client. If the display name is left blank, the value of pool_id is used.")]
  public string DisplayName {
    get {
      return paramDisplayName;
    }
    set {
      paramDisplayName = value;
      setParamDisplayName = true;
    }
  }

  [Parameter(HelpMessage="If disabled, users cannot launch sessions in this pool. Existing sessions are unaffected by any change in this value.")]
  public bool Disabled {
    get {
      return paramDisabled;
    }
    set {
      paramDisabled = value;
      setParamDisabled = true;
    }
  }

  [Parameter(HelpMessage="Path to a resource pool to be used for this desktop pool.")]
  public string ResourcePoolPath {
    get {
      return paramResourcePoolPath;
    }
    set {
      paramResourcePoolPath = value;
      setParamResourcePoolPath = true;
    }
  }

  [Parameter(HelpMessage="Path to a template from which to deploy virtual machines for this pool.")]
  public string TemplatePath {
    get {
      return paramTemplatePath;
    }
    set {
      paramTemplatePath = value;
      setParamTemplatePath = true;
    }
  }

  /// <summary>
  /// The whole semicolon-separated string is added to the bag as one value; no splitting happens
  /// here.
  /// </summary>
  [Parameter(HelpMessage="List of datastore paths for use in this pool, separated by semicolons. For example: '/path/to/datastore1;/path/to/datastore2;/path/to/datastore3'.  The datastores that you specify override the previous setting. You must specify the existing datastores to retain them for use in this pool.")]
  public string DataStorePaths {
    get {
      return paramDataStorePaths;
    }
    set {
      paramDataStorePaths = value;
      setParamDataStorePaths = true;
    }
  }

  [Parameter(HelpMessage="A Sysprep customization specification name, used to configure desktops after they have been created.")]
  public string CustomizationSpecName {
    get {
      return paramCustomizationSpecName;
    }
    set {
      paramCustomizationSpecName = value;
      setParamCustomizationSpecName = true;
    }
  }

  [Parameter(HelpMessage="Minimum number of desktops to be provisioned in this pool.")]
  public string MinimumCount {
    get {
      return paramMinimumCount;
    }
    set {
      paramMinimumCount = value;
      setParamMinimumCount = true;
    }
  }

  [Parameter(HelpMessage="Maximum number of desktops to be provisioned in this pool.")]
  public string MaximumCount {
    get {
      return paramMaximumCount;
    }
    set {
      paramMaximumCount = value;
      setParamMaximumCount = true;
    }
  }

  [Parameter(HelpMessage="Number of spare (powered on) desktops to maintain in this pool.")]
  public string HeadroomCount {
    get {
      return paramHeadroomCount;
    }
    set {
      paramHeadroomCount = value;
      setParamHeadroomCount = true;
    }
  }

  [Parameter(HelpMessage="Delete or refresh desktop on logoff. Can be 'Default', 'DeleteOnUse', or 'RefreshOnUse'. Not applicable for Persistent (dedicated) pools.")]
  public string DeletePolicy {
    get {
      return paramDeletePolicy;
    }
    set {
      paramDeletePolicy = value;
      setParamDeletePolicy = true;
    }
  }

  [Parameter(HelpMessage="DNS suffix for virtual machine names.")]
  [Alias("DsnSuffix")]
  public string DnsSuffix {
    get {
      return paramDnsSuffix;
    }
    set {
      paramDnsSuffix = value;
      setParamDnsSuffix = true;
    }
  }

  [Parameter(HelpMessage="Virtual machines will be named according to the specified naming pattern. By default, View Manager appends a unique number to the specified pattern to provide a unique name for each virtual machine. To place this unique number elsewhere in the pattern, use '{n}'. (For example: vm-{n}-sales.). See the EvteTo View Administrator's Guide for more naming pattern syntax options.")]
  public string NamePrefix {
    get {
      return paramNamePrefix;
    }
    set {
      paramNamePrefix = value;
      setParamNamePrefix = true;
    }
  }

  [Parameter(HelpMessage="Remote desktop power policy. Can be set to 'AlwaysOn', 'Suspend', 'PowerOff', or 'RemainOn'.")]
  public string PowerPolicy {
    get {
      return paramPowerPolicy;
    }
    set {
      paramPowerPolicy = value;
      setParamPowerPolicy = true;
    }
  }

  [Parameter(HelpMessage="Whether to enable provisioning for this pool.")]
  public bool IsProvisioningEnabled {
    get {
      return paramIsProvisioningEnabled;
    }
    set {
      paramIsProvisioningEnabled = value;
      setParamIsProvisioningEnabled = true;
    }
  }

  [Parameter(HelpMessage="Whether provisioning of this pool should be stopped if an error occurs.")]
  public bool SuspendProvisioningOnError {
    get {
      return paramSuspendProvisioningOnError;
    }
    set {
      paramSuspendProvisioningOnError = value;
      setParamSuspendProvisioningOnError = true;
    }
  }

  [Parameter(HelpMessage="Whether a VM should be powered once it has been cloned.")]
  public bool StartClone {
    get {
      return paramStartClone;
    }
    set {
      paramStartClone = value;
      setParamStartClone = true;
    }
  }

  [Parameter(HelpMessage="Whether users should be allowed to reset their desktops.")]
  public bool IsUserResetAllowed {
    get {
      return paramIsUserResetAllowed;
    }
    set {
      paramIsUserResetAllowed = value;
      setParamIsUserResetAllowed = true;
    }
  }

  /// <summary>
  /// Held as a string so 'Never', 'Immediately' or a number of minutes all pass through; no check
  /// on the value is made here.
  /// </summary>
  [Parameter(HelpMessage="Time after a desktop session has disconnected before that session is automatically logged off. Can be 'Never', 'Immediately', or an integer number of minutes.")]
  public string AutoLogoffTime {
    get {
      return paramAutoLogoffTime;
    }
    set {
      paramAutoLogoffTime = value;
      setParamAutoLogoffTime = true;
    }
  }

  [Parameter(HelpMessage="Allow multiple sessions per user. NonPersistent (floating) pools only.")]
  public bool AllowMultipleSessions {
    get {
      return paramAllowMultipleSessions;
    }
    set {
      paramAllowMultipleSessions = value;
      setParamAllowMultipleSessions = true;
    }
  }

  [Parameter(HelpMessage="View folder for this pool. View folders can organize the pools in your organization. They can also be used for delegated administration.")]
  public string FolderId {
    get {
      return paramFolderId;
    }
    set {
      paramFolderId = value;
      setParamFolderId = true;
    }
  }

  [Parameter(HelpMessage="The default display protocol for this pool. Can be 'RDP', 'PCOIP' or 'BLAST'.")]
  public string DefaultProtocol {
    get {
      return paramDefaultProtocol;
    }
    set {
      paramDefaultProtocol = value;
      setParamDefaultProtocol = true;
    }
  }

  [Parameter(HelpMessage="Whether to allow users to choose the protocol for their desktop sessions.")]
  public bool AllowProtocolOverride {
    get {
      return paramAllowProtocolOverride;
    }
    set {
      paramAllowProtocolOverride = value;
      setParamAllowProtocolOverride = true;
    }
  }

  [Parameter(HelpMessage="Adobe Flash quality. This setting determines the image quality for rendering flash movies. Can be 'NO_CONTROL', 'LOW', 'MEDIUM', or 'HIGH'. Lower quality results in less bandwidth usage.")]
  public string FlashQuality {
    get {
      return paramFlashQuality;
    }
    set {
      paramFlashQuality = value;
      setParamFlashQuality = true;
    }
  }

  [Parameter(HelpMessage="Adobe Flash throttling. This setting affects the frame rate of the flash movie. If enabled, the number of frames per second is reduced based on the aggressiveness level. Can be 'DISABLED', 'CONSERVATIVE', 'MODERATE', or 'AGGRESSIVE'. More aggressive throttling results in less bandwidth usage.")]
  public string FlashThrottling {
    get {
      return paramFlashThrottling;
    }
    set {
      paramFlashThrottling = value;
      setParamFlashThrottling = true;
    }
  }

  [Parameter(HelpMessage="File Location for the Network Label configuration file for the cluster and the base VM template.")]
  public string NetworkLabelConfigFile {
    get {
      return paramNetworkLabelConfigFile;
    }
    set {
      paramNetworkLabelConfigFile = value;
      setParamNetworkLabelConfigFile = true;
    }
  }

  /// <summary>
  /// Filled by sendRequest and then handed to BatchErrorsAndWarnings.
  /// </summary>
  private PropertyBag Response = new PropertyBag();

  /// <summary>
  /// Left empty because Pool_id may only be known once a pipeline record arrives.
  /// </summary>
  protected override void BeginProcessing() {
  }

  protected override void ProcessRecord() {
    if (ErrorReported) {
      return;
    }
    // A new bag is made for each record, so the request holds this record's Pool_id plus whichever
    // settings are flagged.
    evteto.view.mfw.PropertyBag bag = new evteto.view.mfw.PropertyBag();
    // Checked on the field, before the flag, with a 64-character limit: a 64-character ID passes,
    // while a 65-character one writes the error and nothing is sent.
    if (paramPool_id != null  &&  paramPool_id.Length > 64) {
      WriteError(new ErrorRecord(new Exception("Parameter 'Pool_id' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
      ErrorReported = true;
      return;
    }
    if (setParamPool_id) {
      AddToBag(bag, "Pool_id", paramPool_id);
      // Clears the flag so the next record adds Pool_id only if binding sets it again.
      setParamPool_id = false;
    }
    // Same pattern with a 1024-character limit. The check comes before the add, so an over-long
    // value never reaches the bag.
    if (paramDescription != null  &&  paramDescription.Length > 1024) {
      WriteError(new ErrorRecord(new Exception("Parameter 'Description' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
      ErrorReported = true;
      return;
    }
    // Unlike Pool_id, this flag is not cleared, so the same description is sent for every piped
    // pool.
    if (setParamDescription) {
      AddToBag(bag, "Description", paramDescription);
    }
    // 256-character limit for the display name, applied in the same order as above.
    if (paramDisplayName != null  &&  paramDisplayName.Length > 256) {
      WriteError(new ErrorRecord(new Exception("Parameter 'DisplayName' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
      ErrorReported = true;
      return;
    }
    if (setParamDisplayName) {
      AddToBag(bag, "DisplayName", paramDisplayName);
    }
    if (setParamDisabled) {
      AddToBag(bag, "Disabled", paramDisabled);
    }
    if (setParamResourcePoolPath) {
      AddToBag(bag, "ResourcePoolPath", paramResourcePoolPath);
    }
    if (setParamTemplatePath) {
      AddToBag(bag, "TemplatePath", paramTemplatePath);
    }
    if (setParamDataStorePaths) {
      AddToBag(bag, "DataStorePaths", paramDataStorePaths);
    }
    if (setParamCustomizationSpecName) {
      AddToBag(bag, "CustomizationSpecName", paramCustomizationSpecName);
    }
    if (setParamMinimumCount) {
      AddToBag(bag, "MinimumCount", paramMinimumCount);
    }
    // Parses whatever the bag holds under MinimumCount and discards the number; only the
    // exceptions matter. Example: "5" passes and is still sent as the string "5", while "5a"
    // throws FormatException and gives "Parameter 'MinimumCount=5a' contains non-numeric
    // characters".
    try {
      Convert.ToInt32(bag.get("MinimumCount"));
    }
    catch (FormatException) {
      WriteError(new ErrorRecord(new Exception("Parameter 'MinimumCount=" + bag.get("MinimumCount") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
      ErrorReported = true;
      // Returning leaves the bag unsent, so one bad count blocks the whole update, including
      // settings already added.
      return;
    }
    catch (OverflowException) {
      WriteError(new ErrorRecord(new Exception("Parameter 'MinimumCount=" + bag.get("MinimumCount") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
      ErrorReported = true;
      return;
    }
    if (setParamMaximumCount) {
      AddToBag(bag, "MaximumCount", paramMaximumCount);
    }
    // Same check for MaximumCount; no comparison against MinimumCount is made here.
    try {
      Convert.ToInt32(bag.get("MaximumCount"));
    }
    catch (FormatException) {
      WriteError(new ErrorRecord(new Exception("Parameter 'MaximumCount=" + bag.get("MaximumCount") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
      ErrorReported = true;
      return;
    }
    catch (OverflowException) {
      WriteError(new ErrorRecord(new Exception("Parameter 'MaximumCount=" + bag.get("MaximumCount") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
      ErrorReported = true;
      return;
    }
    if (setParamHeadroomCount) {
      AddToBag(bag, "HeadroomCount", paramHeadroomCount);
    }
    // Same check for HeadroomCount. It runs after the MinimumCount and MaximumCount checks, so the
    // first failing count in that order is the one reported.
    try {
      Convert.ToInt32(bag.get("HeadroomCount"));
    }
    catch (FormatException) {
      WriteError(new ErrorRecord(new Exception("Parameter 'HeadroomCount=" + bag.get("HeadroomCount") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
      ErrorReported = true;
      return;
    }
    catch (OverflowException) {
      WriteError(new ErrorRecord(new Exception("Parameter 'HeadroomCount=" + bag.get("HeadroomCount") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
      ErrorReported = true;
      return;
    }
    // DeletePolicy, PowerPolicy and the protocol and Flash settings are passed through unchecked;
    // the service receives them exactly as typed.
    if (setParamDeletePolicy) {
      AddToBag(bag, "DeletePolicy", paramDeletePolicy);
    }
    if (setParamDnsSuffix) {
      AddToBag(bag, "DnsSuffix", paramDnsSuffix);
    }
    if (setParamNamePrefix) {
      AddToBag(bag, "NamePrefix", paramNamePrefix);
    }
    if (setParamPowerPolicy) {
      AddToBag(bag, "PowerPolicy", paramPowerPolicy);
    }
    // Boolean settings go in only when flagged. Passing -IsProvisioningEnabled:$false sends false,
    // while leaving it off sends nothing.
    if (setParamIsProvisioningEnabled) {
      AddToBag(bag, "IsProvisioningEnabled", paramIsProvisioningEnabled);
    }
    if (setParamSuspendProvisioningOnError) {
      AddToBag(bag, "SuspendProvisioningOnError", paramSuspendProvisioningOnError);
    }
    if (setParamStartClone) {
      AddToBag(bag, "StartClone", paramStartClone);
    }
    if (setParamIsUserResetAllowed) {
      AddToBag(bag, "IsUserResetAllowed", paramIsUserResetAllowed);
    }
    if (setParamAutoLogoffTime) {
      AddToBag(bag, "AutoLogoffTime", paramAutoLogoffTime);
    }
    if (setParamAllowMultipleSessions) {
      AddToBag(bag, "AllowMultipleSessions", paramAllowMultipleSessions);
    }
    // FolderId is sent as given; no lookup or format check is made here.
    if (setParamFolderId) {
      AddToBag(bag, "FolderId", paramFolderId);
    }
    if (setParamDefaultProtocol) {
      AddToBag(bag, "DefaultProtocol", paramDefaultProtocol);
    }
    if (setParamAllowProtocolOverride) {
      AddToBag(bag, "AllowProtocolOverride", paramAllowProtocolOverride);
    }
    if (setParamFlashQuality) {
      AddToBag(bag, "FlashQuality", paramFlashQuality);
    }
    if (setParamFlashThrottling) {
      AddToBag(bag, "FlashThrottling", paramFlashThrottling);
    }
    // The file location is sent as a string; its contents are not read here.
    if (setParamNetworkLabelConfigFile) {
      AddToBag(bag, "NetworkLabelConfigFile", paramNetworkLabelConfigFile);
    }
    // A true result means sendRequest reported an error. Storing it in ErrorReported also stops
    // any later pipeline records.
    ErrorReported = this.sendRequest("UpdateAutomaticPool", bag, Response);
    if (ErrorReported) {
      return;
    }
    // Runs only after a successful send. No object is written on success; only
    // BatchErrorsAndWarnings sees the response.
    this.BatchErrorsAndWarnings(Response, "PowershellService::UpdateAutomaticPool");
  }
}
}
