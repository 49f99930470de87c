/*
 * Builds and sends a request to add an automated linked-clone desktop pool, after checking some of
 * the settings. Each parameter property stores its value in a private field and raises a matching
 * set flag, which lets ProcessRecord tell an omitted parameter from one given as null, false or
 * empty. ProcessRecord goes through the parameters in a fixed order. It copies each flagged value
 * into a new PropertyBag through AddToBag and clears its flag, and between those steps it checks
 * three string lengths and parses nine numeric strings. A failed check writes a non-terminating
 * error, sets ErrorReported and returns, and that flag makes every later ProcessRecord call in the
 * same invocation return at once. A request that passes every check goes out through sendRequest,
 * and the shared Response bag then goes to BatchErrorsAndWarnings.
 */
using evteto.view.mfw;
using System.Management.Automation;
using System;

namespace evteto.view.powershell.cmdlets
{
    /// <summary>
    /// Registers the cmdlet as Add-AutomaticLinkedClonePool, from the standard Add verb and this
    /// noun string. AddToBag, sendRequest and BatchErrorsAndWarnings are called unqualified and are
    /// not declared here, so they come from ViewCmdlet or a class above it.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, "AutomaticLinkedClonePool")]
    public class AddAutomaticLinkedClonePool : ViewCmdlet
    {
        /// <summary>
        /// Every parameter has a value field and a set flag, as this pair does. The property setter
        /// writes both. ProcessRecord adds the value to the request only while the flag is true and
        /// then clears it, so a parameter that was never bound is left out of the request rather
        /// than sent as null.
        /// </summary>
        private string paramPool_id;
        private bool setParamPool_id;
        private string paramDescription;
        private bool setParamDescription;
        private string paramDisplayName;
        private bool setParamDisplayName;
        /// <summary>
        /// Bool parameters use plain bool, not SwitchParameter, so PowerShell needs an explicit
        /// value such as -Disabled $false. The set flag is what separates that explicit false,
        /// which is sent, from an omitted parameter, whose default false is never sent.
        /// </summary>
        private bool paramDisabled;
        private bool setParamDisabled;
        private string paramthreedRender;
        private bool setParamthreedRender;
        private string paramVc_id;
        private bool setParamVc_id;
        private string paramPersistence;
        private bool setParamPersistence;
        private string paramVmFolderPath;
        private bool setParamVmFolderPath;
        private string paramResourcePoolPath;
        private bool setParamResourcePoolPath;
        private string paramParentVmPath;
        private bool setParamParentVmPath;
        private string paramParentSnapshotPath;
        private bool setParamParentSnapshotPath;
        private string paramDatastoreSpecs;
        private bool setParamDatastoreSpecs;
        private string paramComposer_ad_id;
        private bool setParamComposer_ad_id;
        private string paramOrganizationalUnit;
        private bool setParamOrganizationalUnit;
        private string paramLogoffScript;
        private bool setParamLogoffScript;
        private string paramPostSyncScript;
        private bool setParamPostSyncScript;
        private bool paramUseUserDataDisk;
        private bool setParamUseUserDataDisk;
        private bool paramUseTempDisk;
        private bool setParamUseTempDisk;
        private string paramDataDiskLetter;
        private bool setParamDataDiskLetter;
        /// <summary>
        /// Disk sizes, counts, refresh values and the sparse threshold are held as strings.
        /// ProcessRecord parses each one only to check that it fits an integer type and then
        /// discards the number, so the bag keeps whatever AddToBag stored from the string.
        /// </summary>
        private string paramDataDiskSize;
        private bool setParamDataDiskSize;
        private string paramTempDiskSize;
        private bool setParamTempDiskSize;
        private string paramRefreshPolicyType;
        private bool setParamRefreshPolicyType;
        private string paramRefreshPolicyDays;
        private bool setParamRefreshPolicyDays;
        private string paramRefreshPolicyUsage;
        private bool setParamRefreshPolicyUsage;
        private string paramCustomizationSpecName;
        private bool setParamCustomizationSpecName;
        private string paramMinimumCount;
        private bool setParamMinimumCount;
        private string paramMaximumCount;
        private bool setParamMaximumCount;
        private string paramHeadroomCount;
        private bool setParamHeadroomCount;
        private string paramMinProvisionedDesktops;
        private bool setParamMinProvisionedDesktops;
        private string paramDeletePolicy;
        private bool setParamDeletePolicy;
        private string paramDnsSuffix;
        private bool setParamDnsSuffix;
        private string paramNamePrefix;
        private bool setParamNamePrefix;
        private string paramPowerPolicy;
        private bool setParamPowerPolicy;
        private bool paramIsProvisioningEnabled;
        private bool setParamIsProvisioningEnabled;
        private bool paramSuspendProvisioningOnError;
        private bool setParamSuspendProvisioningOnError;
        private bool paramIsUserResetAllowed;
        private bool setParamIsUserResetAllowed;
        private string paramAutoLogoffTime;
        private bool setParamAutoLogoffTime;
        private bool paramAllowMultipleSessions;
        private bool setParamAllowMultipleSessions;
        private string paramFolderId;
        private bool setParamFolderId;
        private string paramDefaultProtocol;
        private bool setParamDefaultProtocol;
        private bool paramAllowProtocolOverride;
        private bool setParamAllowProtocolOverride;
        private string paramFlashQuality;
        private bool setParamFlashQuality;
        private string paramFlashThrottling;
        private bool setParamFlashThrottling;
        private bool paramUseSeSparseDiskFormat;
        private bool setParamUseSeSparseDiskFormat;
        private string paramSeSparseThreshold;
        private bool setParamSeSparseThreshold;
        private string paramNetworkLabelConfigFile;
        private bool setParamNetworkLabelConfigFile;
        /// <summary>
        /// ProcessRecord rejects a value longer than 64 characters before adding it to the request.
        /// For example, an id of 65 characters stops the record with an InvalidArgument error,
        /// while one of exactly 64 characters passes. A null value skips the length check.
        /// </summary>
        [Parameter(HelpMessage = "Unique name used to identify this pool.")]
        public string Pool_id
        {
            get { return paramPool_id; }
            set { paramPool_id = value; setParamPool_id = true; }
        }
        /// <summary>
        /// Limited to 1024 characters by the check in ProcessRecord; a 1025-character description
        /// stops the record before anything is sent.
        /// </summary>
        [Parameter(HelpMessage = "Long description for pool. This description is only shown on the Summary tab for a pool within View Administrator.")]
        public string Description
        {
            get { return paramDescription; }
            set { paramDescription = value; setParamDescription = true; }
        }
        /// <summary>
        /// Limited to 256 characters by the check in ProcessRecord. An empty string passes the
        /// check and is still sent, because the set flag is raised by binding and not by content.
        /// </summary>
        [Parameter(HelpMessage = "The display name that users see when they connect to View Client. If the display name is left blank, the value of pool_id is used.")]
        public string DisplayName
        {
            get { return paramDisplayName; }
            set { paramDisplayName = value; setParamDisplayName = true; }
        }
        /// <summary>
        /// Sent only when given explicitly; omitting it sends no Disabled key at all, not a false
        /// value.
        /// </summary>
        [Parameter(HelpMessage = "If disabled, users cannot launch sessions in this pool. Existing sessions are unaffected by any change in this value.")]
        public bool Disabled
        {
            get { return paramDisabled; }
            set { paramDisabled = value; setParamDisabled = true; }
        }
        /// <summary>
        /// One of three parameters bound by property name from pipeline input, with Vc_id and
        /// Composer_ad_id. PowerShell rebinds such a parameter for each piped object that has a
        /// matching property, which runs this setter again and raises the flag for that record. The
        /// value is sent as given, with no check against the listed options.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName= true, HelpMessage = "3d render options, can be set to values 'vgpu', 'usevc', 'software', 'hardware', 'auto', and 'disabled'.")]
        public string threedRender
        {
            get { return paramthreedRender; }
            set { paramthreedRender = value; setParamthreedRender = true; }
        }
        /// <summary>
        /// Bound by property name from piped objects, so output of a command with a Vc_id property
        /// can feed it directly. The cmdlet does no lookup or format check on the id.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName= true, HelpMessage = "ID of vCenter server that manages the VMs for this pool. Can be obtained from Get-ViewVC.")]
        public string Vc_id
        {
            get { return paramVc_id; }
            set { paramVc_id = value; setParamVc_id = true; }
        }
        /// <summary>
        /// Passed through as a string; nothing here checks it against 'Persistent' or
        /// 'NonPersistent', or checks that it agrees with DeletePolicy, AllowMultipleSessions or
        /// UseUserDataDisk.
        /// </summary>
        [Parameter(HelpMessage = "User assignment mode. Can be 'Persistent' or 'NonPersistent'. In Persistent (dedicated) pools, users receive the same desktops every time they log into the pool. In NonPersistent (floating) pools, users receive desktops picked randomly from the pool each time they log in.")]
        public string Persistence
        {
            get { return paramPersistence; }
            set { paramPersistence = value; setParamPersistence = true; }
        }
        [Parameter(HelpMessage = "A new folder will be created to store the virtual machines for this desktop pool. Specify a location for this new directory as a vCenter folder path.")]
        public string VmFolderPath
        {
            get { return paramVmFolderPath; }
            set { paramVmFolderPath = value; setParamVmFolderPath = true; }
        }
        [Parameter(HelpMessage = "Path to a resource pool to be used for this desktop pool.")]
        public string ResourcePoolPath
        {
            get { return paramResourcePoolPath; }
            set { paramResourcePoolPath = value; setParamResourcePoolPath = true; }
        }
        [Parameter(HelpMessage = "Path to a virtual machine to be used as the parent VM for this desktop pool.")]
        public string ParentVmPath
        {
            get { return paramParentVmPath; }
            set { paramParentVmPath = value; setParamParentVmPath = true; }
        }
        [Parameter(HelpMessage = "Path to the snapshot that is to be used as the image for this desktop pool. This snapshot must be on the parent VM.")]
        public string ParentSnapshotPath
        {
            get { return paramParentSnapshotPath; }
            set { paramParentSnapshotPath = value; setParamParentSnapshotPath = true; }
        }
        /// <summary>
        /// The whole semicolon-separated list is sent as one string. This cmdlet does not split it,
        /// parse the bracketed overcommit and usage part, or count datastores per usage.
        /// </summary>
        [Parameter(HelpMessage = "List of datastore specs for storage of desktop VMs and data disks, separated by semicolons using the format: '[Overcommit,usage]/path/to/datastore' where the overcommit value can be one of 'Conservative', 'Moderate', 'Aggressive', or 'None' and usage can be 'OS,data', 'OS', 'data' or 'replica'. Note that specifying datastores with usage of 'OS', or 'Data' only is only permitted for Persistent (dedicated) pools where useUserDataDisk is set to true. You must specify at least one datastore for the 'OS' and 'data' usage types. At most one datastore can be dedicated for replicas.")]
        public string DatastoreSpecs
        {
            get { return paramDatastoreSpecs; }
            set { paramDatastoreSpecs = value; setParamDatastoreSpecs = true; }
        }
        /// <summary>
        /// The third pipeline-bound parameter. Like the others it is rebound and re-flagged for
        /// each input object that carries a matching property.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName= true, HelpMessage = "Composer Domain ID for either QuickPrep or SysPrep, used to configure desktops after they have been created. Can be obtained from Get-ComposerDomain.")]
        public string Composer_ad_id
        {
            get { return paramComposer_ad_id; }
            set { paramComposer_ad_id = value; setParamComposer_ad_id = true; }
        }
        [Parameter(HelpMessage = "Organizational unit in Active Directory to which new linked clones will be added. For example: CN=Computers")]
        public string OrganizationalUnit
        {
            get { return paramOrganizationalUnit; }
            set { paramOrganizationalUnit = value; setParamOrganizationalUnit = true; }
        }
        [Parameter(HelpMessage = "Path located on the parent VM to script. QuickPrep can execute scripts on power-off and after creating new desktops or after a recomposition or refresh event.")]
        public string LogoffScript
        {
            get { return paramLogoffScript; }
            set { paramLogoffScript = value; setParamLogoffScript = true; }
        }
        [Parameter(HelpMessage = "Path located on the parent VM to script. QuickPrep can execute scripts on power-off and after creating new desktops or after a recomposition or refresh event.")]
        public string PostSyncScript
        {
            get { return paramPostSyncScript; }
            set { paramPostSyncScript = value; setParamPostSyncScript = true; }
        }
        /// <summary>
        /// When omitted, no UseUserDataDisk key is sent; this cmdlet applies no default of its own
        /// based on Persistence.
        /// </summary>
        [Parameter(HelpMessage = "Redirect user data to a separate disk from the OS. Defaults to true for Persistent (dedicated) pools, false otherwise.")]
        public bool UseUserDataDisk
        {
            get { return paramUseUserDataDisk; }
            set { paramUseUserDataDisk = value; setParamUseUserDataDisk = true; }
        }
        [Parameter(HelpMessage = "Redirect paging and temporary files to a separate disk from the OS. Defaults to true for ESX 4.0 clusters, false otherwise.")]
        public bool UseTempDisk
        {
            get { return paramUseTempDisk; }
            set { paramUseTempDisk = value; setParamUseTempDisk = true; }
        }
        /// <summary>
        /// Sent as given. Nothing here checks that it is one uppercase letter or that it does not
        /// clash with drives on the parent VM.
        /// </summary>
        [Parameter(HelpMessage = "Drive letter for user data disk. You must specify an uppercase letter for the persistent disk. Do not use a drive letter, such as A, B, or C, that already exists on the parent virtual machine or that conflicts with a drive letter for a network-mounted drive.")]
        public string DataDiskLetter
        {
            get { return paramDataDiskLetter; }
            set { paramDataDiskLetter = value; setParamDataDiskLetter = true; }
        }
        /// <summary>
        /// Kept as a string here; ProcessRecord parses it as an Int32 and reports an error if it is
        /// non-numeric or out of range.
        /// </summary>
        [Parameter(HelpMessage = "Size of user data disk in MB.")]
        public string DataDiskSize
        {
            get { return paramDataDiskSize; }
            set { paramDataDiskSize = value; setParamDataDiskSize = true; }
        }
        [Parameter(HelpMessage = "Size of temporary disk in MB.")]
        public string TempDiskSize
        {
            get { return paramTempDiskSize; }
            set { paramTempDiskSize = value; setParamTempDiskSize = true; }
        }
        [Parameter(HelpMessage = "Policy for OS disk refresh after logoff. Can be set to 'Always' or 'Never'. For a custom policy, use refreshPolicyDays or refreshPolicyUsage.")]
        public string RefreshPolicyType
        {
            get { return paramRefreshPolicyType; }
            set { paramRefreshPolicyType = value; setParamRefreshPolicyType = true; }
        }
        /// <summary>
        /// Parsed as an Int32 in ProcessRecord. Both this and RefreshPolicyUsage may be sent
        /// together with RefreshPolicyType; nothing here makes them exclusive.
        /// </summary>
        [Parameter(HelpMessage = "Integer number of days, specifying regularity of OS disk refresh.")]
        public string RefreshPolicyDays
        {
            get { return paramRefreshPolicyDays; }
            set { paramRefreshPolicyDays = value; setParamRefreshPolicyDays = true; }
        }
        [Parameter(HelpMessage = "Percentage disk utilization. OS disks are refreshed once this level is reached.")]
        public string RefreshPolicyUsage
        {
            get { return paramRefreshPolicyUsage; }
            set { paramRefreshPolicyUsage = value; setParamRefreshPolicyUsage = true; }
        }
        /// <summary>
        /// Sent as given. The cmdlet does not enforce the rule in the help text against combining
        /// it with LogoffScript or PostSyncScript.
        /// </summary>
        [Parameter(HelpMessage = "Sysprep customization specification name. Note that a customization spec cannot be used if a logoffScript or postSyncScript has been specified.")]
        public string CustomizationSpecName
        {
            get { return paramCustomizationSpecName; }
            set { paramCustomizationSpecName = value; setParamCustomizationSpecName = true; }
        }
        /// <summary>
        /// Each count is checked on its own for being an Int32. No comparison is made between
        /// MinimumCount, MaximumCount, HeadroomCount and MinProvisionedDesktops, so a minimum above
        /// the maximum still reaches sendRequest.
        /// </summary>
        [Parameter(HelpMessage = "Minimum number of desktops to be provisioned in this pool.")]
        public string MinimumCount
        {
            get { return paramMinimumCount; }
            set { paramMinimumCount = value; setParamMinimumCount = true; }
        }
        [Parameter(HelpMessage = "Maximum number of desktops to be provisioned in this pool.")]
        public string MaximumCount
        {
            get { return paramMaximumCount; }
            set { paramMaximumCount = value; setParamMaximumCount = true; }
        }
        [Parameter(HelpMessage = "Number of spare (powered on) desktops to maintain in this pool.")]
        public string HeadroomCount
        {
            get { return paramHeadroomCount; }
            set { paramHeadroomCount = value; setParamHeadroomCount = true; }
        }
        [Parameter(HelpMessage = "Number of provisioned desktops in the pool to be maintained during View Composer operations")]
        public string MinProvisionedDesktops
        {
            get { return paramMinProvisionedDesktops; }
            set { paramMinProvisionedDesktops = value; setParamMinProvisionedDesktops = true; }
        }
        [Parameter(HelpMessage = "Delete or refresh desktop on logoff. Can be 'Default', 'DeleteOnUse', or 'RefreshOnUse'. Not applicable for Persistent (dedicated) pools.")]
        public string DeletePolicy
        {
            get { return paramDeletePolicy; }
            set { paramDeletePolicy = value; setParamDeletePolicy = true; }
        }
        /// <summary>
        /// The alias lets the parameter also bind as -DsnSuffix; both names set the same field and
        /// send the key DnsSuffix.
        /// </summary>
        [Alias("DsnSuffix")]
        [Parameter(HelpMessage = "DNS suffix for virtual machine names.")]
        public string DnsSuffix
        {
            get { return paramDnsSuffix; }
            set { paramDnsSuffix = value; setParamDnsSuffix = true; }
        }
        [Parameter(HelpMessage = "Virtual machines will be named according to the specified naming pattern. By default, View Manager appends a unique number to the specified pattern to provide a unique name for each virtual machine. To place this unique number elsewhere in the pattern, use '{n}'. (For example: vm-{n}-sales.). See the EvteTo View Administrator's Guide for more naming pattern syntax options.")]
        public string NamePrefix
        {
            get { return paramNamePrefix; }
            set { paramNamePrefix = value; setParamNamePrefix = true; }
        }
        [Parameter(HelpMessage = "Remote desktop power policy. Can be set to 'AlwaysOn', 'Suspend', 'PowerOff', or 'RemainOn'.")]
        public string PowerPolicy
        {
            get { return paramPowerPolicy; }
            set { paramPowerPolicy = value; setParamPowerPolicy = true; }
        }
        [Parameter(HelpMessage = "Whether to enable provisioning for this pool.")]
        public bool IsProvisioningEnabled
        {
            get { return paramIsProvisioningEnabled; }
            set { paramIsProvisioningEnabled = value; setParamIsProvisioningEnabled = true; }
        }
        [Parameter(HelpMessage = "Whether provisioning of this pool should be stopped if an error occurs.")]
        public bool SuspendProvisioningOnError
        {
            get { return paramSuspendProvisioningOnError; }
            set { paramSuspendProvisioningOnError = value; setParamSuspendProvisioningOnError = true; }
        }
        [Parameter(HelpMessage = "Whether users should be allowed to reset their desktops.")]
        public bool IsUserResetAllowed
        {
            get { return paramIsUserResetAllowed; }
            set { paramIsUserResetAllowed = value; setParamIsUserResetAllowed = true; }
        }
        /// <summary>
        /// Not parsed, unlike the count parameters, so 'Never', 'Immediately' or any other string
        /// is sent unchanged.
        /// </summary>
        [Parameter(HelpMessage = "Time after a desktop session has disconnected before that session is automatically logged off. Can be 'Never', 'Immediately', or an integer number of minutes.")]
        public string AutoLogoffTime
        {
            get { return paramAutoLogoffTime; }
            set { paramAutoLogoffTime = value; setParamAutoLogoffTime = true; }
        }
        [Parameter(HelpMessage = "Allow multiple sessions per user. NonPersistent (floating) pools only.")]
        public bool AllowMultipleSessions
        {
            get { return paramAllowMultipleSessions; }
            set { paramAllowMultipleSessions = value; setParamAllowMultipleSessions = true; }
        }
        [Parameter(HelpMessage = "View folder for this pool. View folders can organize the pools in your organization. They can also be used for delegated administration.")]
        public string FolderId
        {
            get { return paramFolderId; }
            set { paramFolderId = value; setParamFolderId = true; }
        }
        [Parameter(HelpMessage = "The default display protocol for this pool. Can be 'RDP', 'PCOIP' or 'BLAST'.")]
        public string DefaultProtocol
        {
            get { return paramDefaultProtocol; }
            set { paramDefaultProtocol = value; setParamDefaultProtocol = true; }
        }
        [Parameter(HelpMessage = "Whether to allow users to choose the protocol for their desktop sessions.")]
        public bool AllowProtocolOverride
        {
            get { return paramAllowProtocolOverride; }
            set { paramAllowProtocolOverride = value; setParamAllowProtocolOverride = true; }
        }
        [Parameter(HelpMessage = "Adobe Flash quality. This setting determines the image quality for rendering flash movies. Can be 'NO_CONTROL', 'LOW', 'MEDIUM', or 'HIGH'. Lower quality results in less bandwidth usage.")]
        public string FlashQuality
        {
            get { return paramFlashQuality; }
            set { paramFlashQuality = value; setParamFlashQuality = true; }
        }
        [Parameter(HelpMessage = "Adobe Flash throttling. This setting affects the frame rate of the flash movie. If enabled, the number of frames per second is reduced based on the aggressiveness level. Can be 'DISABLED', 'CONSERVATIVE', 'MODERATE', or 'AGGRESSIVE'. More aggressive throttling results in less bandwidth usage.")]
        public string FlashThrottling
        {
            get { return paramFlashThrottling; }
            set { paramFlashThrottling = value; setParamFlashThrottling = true; }
        }
        [Parameter(HelpMessage = "Whether to use the SE sparse disk format.")]
        public bool UseSeSparseDiskFormat
        {
            get { return paramUseSeSparseDiskFormat; }
            set { paramUseSeSparseDiskFormat = value; setParamUseSeSparseDiskFormat = true; }
        }
        /// <summary>
        /// The only numeric parameter parsed as Int64 rather than Int32, so values above 2147483647
        /// pass the check in ProcessRecord.
        /// </summary>
        [Parameter(HelpMessage = "Space reclamation threshold in GB.Use 0 to disable.")]
        public string SeSparseThreshold
        {
            get { return paramSeSparseThreshold; }
            set { paramSeSparseThreshold = value; setParamSeSparseThreshold = true; }
        }
        /// <summary>
        /// Only the path string is sent; this cmdlet does not open or read the file.
        /// </summary>
        [Parameter(HelpMessage = "File Location for the Network Label configuration file for the cluster and the base VM.")]
        public string NetworkLabelConfigFile
        {
            get { return paramNetworkLabelConfigFile; }
            set { paramNetworkLabelConfigFile = value; setParamNetworkLabelConfigFile = true; }
        }
        /// <summary>
        /// Created once per cmdlet object and reused for every record processed in one invocation.
        /// ProcessRecord passes it to sendRequest to receive the reply and then to
        /// BatchErrorsAndWarnings.
        /// </summary>
        PropertyBag Response = new PropertyBag(); 
        /// <summary>
        /// Starts false. It becomes true on any failed check or when sendRequest returns true, and
        /// nothing here resets it to false once it is true. As a result, the first failure ends all
        /// work for the rest of the pipeline.
        /// </summary>
        private bool ErrorReported;
        /// <summary>
        /// Overridden with an empty body and no call to base.BeginProcessing, so any setup in
        /// ViewCmdlet.BeginProcessing does not run for this cmdlet.
        /// </summary>
        protected override void BeginProcessing() 
        {
        }
        /// <summary>
        /// Runs once per pipeline record, or once when there is no pipeline input. Each run builds
        /// a fresh request from whatever parameters are flagged at that moment, checks it and sends
        /// it.
        /// </summary>
        protected override void ProcessRecord()
        {
            // After an earlier error, whether from a check or from sendRequest, later records are
            // skipped entirely. WriteError is non-terminating, so PowerShell would otherwise keep
            // calling this method.
            if (ErrorReported)
            {
                return;
            }
            // A new bag for each record, so values from one record's request never carry into the
            // next. The Response field, by contrast, is shared.
            PropertyBag Request = new PropertyBag();
            // The length check reads the property, not the set flag, so it applies to the current
            // field value whether or not it was bound for this record.
            if (Pool_id != null && Pool_id.Length > 64)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'Pool_id' exceeds the specified maximum length."), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                // The partly filled Request is dropped here. Because ErrorReported now blocks
                // later records, the flags that were already cleared and those still set are never
                // read again.
                ErrorReported = true;
                return;
            }
            if (setParamPool_id)
            {
                // Clearing the flag means each binding is sent once. Values given on the command
                // line are bound a single time, so only the first record's request carries them.
                // The pipeline-bound parameters are rebound for each input object that supplies
                // them.
                AddToBag(Request, "Pool_id", paramPool_id);
                setParamPool_id = false;
            }
            // Same pattern as Pool_id, with a limit of 1024 characters, and checked before the
            // Description flag is looked at.
            if (Description != null && Description.Length > 1024)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'Description' exceeds the specified maximum length."), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            if (setParamDescription)
            {
                AddToBag(Request, "Description", paramDescription);
                setParamDescription = false;
            }
            // Limit of 256 characters. Coming third, this check runs only after Pool_id and
            // Description have already been added and their flags cleared.
            if (DisplayName != null && DisplayName.Length > 256)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'DisplayName' exceeds the specified maximum length."), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            if (setParamDisplayName)
            {
                AddToBag(Request, "DisplayName", paramDisplayName);
                setParamDisplayName = false;
            }
            // From here to DataDiskSize, parameters are copied without checks, so any string or
            // bool value bound to them reaches the request.
            if (setParamDisabled)
            {
                AddToBag(Request, "Disabled", paramDisabled);
                setParamDisabled = false;
            }
            // Pipeline-bound parameters follow the same add-and-clear step. A value piped in for
            // one record is therefore sent in that record's request only, unless the next object
            // supplies it again.
            if (setParamthreedRender)
            {
                AddToBag(Request, "threedRender", paramthreedRender);
                setParamthreedRender = false;
            }
            if (setParamVc_id)
            {
                AddToBag(Request, "Vc_id", paramVc_id);
                setParamVc_id = false;
            }
            if (setParamPersistence)
            {
                AddToBag(Request, "Persistence", paramPersistence);
                setParamPersistence = false;
            }
            if (setParamVmFolderPath)
            {
                AddToBag(Request, "VmFolderPath", paramVmFolderPath);
                setParamVmFolderPath = false;
            }
            if (setParamResourcePoolPath)
            {
                AddToBag(Request, "ResourcePoolPath", paramResourcePoolPath);
                setParamResourcePoolPath = false;
            }
            if (setParamParentVmPath)
            {
                AddToBag(Request, "ParentVmPath", paramParentVmPath);
                setParamParentVmPath = false;
            }
            if (setParamParentSnapshotPath)
            {
                AddToBag(Request, "ParentSnapshotPath", paramParentSnapshotPath);
                setParamParentSnapshotPath = false;
            }
            if (setParamDatastoreSpecs)
            {
                AddToBag(Request, "DatastoreSpecs", paramDatastoreSpecs);
                setParamDatastoreSpecs = false;
            }
            if (setParamComposer_ad_id)
            {
                AddToBag(Request, "Composer_ad_id", paramComposer_ad_id);
                setParamComposer_ad_id = false;
            }
            if (setParamOrganizationalUnit)
            {
                AddToBag(Request, "OrganizationalUnit", paramOrganizationalUnit);
                setParamOrganizationalUnit = false;
            }
            if (setParamLogoffScript)
            {
                AddToBag(Request, "LogoffScript", paramLogoffScript);
                setParamLogoffScript = false;
            }
            if (setParamPostSyncScript)
            {
                AddToBag(Request, "PostSyncScript", paramPostSyncScript);
                setParamPostSyncScript = false;
            }
            if (setParamUseUserDataDisk)
            {
                AddToBag(Request, "UseUserDataDisk", paramUseUserDataDisk);
                setParamUseUserDataDisk = false;
            }
            if (setParamUseTempDisk)
            {
                AddToBag(Request, "UseTempDisk", paramUseTempDisk);
                setParamUseTempDisk = false;
            }
            if (setParamDataDiskLetter)
            {
                AddToBag(Request, "DataDiskLetter", paramDataDiskLetter);
                setParamDataDiskLetter = false;
            }
            if (setParamDataDiskSize)
            {
                AddToBag(Request, "DataDiskSize", paramDataDiskSize);
                setParamDataDiskSize = false;
            }
            // The numeric check reads the value back from the bag after the add step, not from the
            // field. The converted number is thrown away; only a thrown exception matters.
            try 
            {
                // Convert.ToInt32 on a string uses integer parsing with the current culture. For
                // example, '2048' passes, ' 42 ' passes because surrounding spaces are allowed,
                // and '-5' passes because only format and range are checked. '2GB' and '2,048'
                // raise FormatException.
                Convert.ToInt32(Request.get("DataDiskSize"));
            }
            catch (FormatException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'DataDiskSize=" + Request.get("DataDiskSize") + "' contains non-numeric characters"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            catch (OverflowException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'DataDiskSize=" + Request.get("DataDiskSize") + "' is too large or too small for an Int32"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            // TempDiskSize is added only after DataDiskSize has passed its check, so a bad
            // DataDiskSize ends the record before this flag is read.
            if (setParamTempDiskSize)
            {
                AddToBag(Request, "TempDiskSize", paramTempDiskSize);
                setParamTempDiskSize = false;
            }
            try 
            {
                // Same Int32 check as DataDiskSize. For example, '4096' passes and '4096MB' raises
                // FormatException.
                Convert.ToInt32(Request.get("TempDiskSize"));
            }
            catch (FormatException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'TempDiskSize=" + Request.get("TempDiskSize") + "' contains non-numeric characters"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            catch (OverflowException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'TempDiskSize=" + Request.get("TempDiskSize") + "' is too large or too small for an Int32"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            if (setParamRefreshPolicyType)
            {
                AddToBag(Request, "RefreshPolicyType", paramRefreshPolicyType);
                setParamRefreshPolicyType = false;
            }
            if (setParamRefreshPolicyDays)
            {
                AddToBag(Request, "RefreshPolicyDays", paramRefreshPolicyDays);
                setParamRefreshPolicyDays = false;
            }
            // Checked in the same way as the disk sizes, with a separate check for
            // RefreshPolicyUsage after it. A string such as '7' passes, while '7 days' is rejected
            // as non-numeric.
            try 
            {
                Convert.ToInt32(Request.get("RefreshPolicyDays"));
            }
            catch (FormatException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'RefreshPolicyDays=" + Request.get("RefreshPolicyDays") + "' contains non-numeric characters"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            catch (OverflowException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'RefreshPolicyDays=" + Request.get("RefreshPolicyDays") + "' is too large or too small for an Int32"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            if (setParamRefreshPolicyUsage)
            {
                AddToBag(Request, "RefreshPolicyUsage", paramRefreshPolicyUsage);
                setParamRefreshPolicyUsage = false;
            }
            try 
            {
                // Percentage values are checked only for Int32 format and range. For example,
                // '150' or '-10' pass here even though they are outside 0 to 100.
                Convert.ToInt32(Request.get("RefreshPolicyUsage"));
            }
            catch (FormatException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'RefreshPolicyUsage=" + Request.get("RefreshPolicyUsage") + "' contains non-numeric characters"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            catch (OverflowException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'RefreshPolicyUsage=" + Request.get("RefreshPolicyUsage") + "' is too large or too small for an Int32"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            if (setParamCustomizationSpecName)
            {
                AddToBag(Request, "CustomizationSpecName", paramCustomizationSpecName);
                setParamCustomizationSpecName = false;
            }
            if (setParamMinimumCount)
            {
                AddToBag(Request, "MinimumCount", paramMinimumCount);
                setParamMinimumCount = false;
            }
            // The four provisioning counts are added and checked one after another in this order:
            // minimum, maximum, headroom, then minimum provisioned. The first bad one stops the
            // record, and the later ones are never looked at.
            try 
            {
                Convert.ToInt32(Request.get("MinimumCount"));
            }
            catch (FormatException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'MinimumCount=" + Request.get("MinimumCount") + "' contains non-numeric characters"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            catch (OverflowException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'MinimumCount=" + Request.get("MinimumCount") + "' is too large or too small for an Int32"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            if (setParamMaximumCount)
            {
                AddToBag(Request, "MaximumCount", paramMaximumCount);
                setParamMaximumCount = false;
            }
            try 
            {
                // For example, MaximumCount '50' passes even when MinimumCount is '100', since no
                // check compares the two.
                Convert.ToInt32(Request.get("MaximumCount"));
            }
            catch (FormatException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'MaximumCount=" + Request.get("MaximumCount") + "' contains non-numeric characters"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            catch (OverflowException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'MaximumCount=" + Request.get("MaximumCount") + "' is too large or too small for an Int32"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            if (setParamHeadroomCount)
            {
                AddToBag(Request, "HeadroomCount", paramHeadroomCount);
                setParamHeadroomCount = false;
            }
            // Headroom is checked alone, so a headroom larger than MaximumCount is not caught
            // here.
            try 
            {
                Convert.ToInt32(Request.get("HeadroomCount"));
            }
            catch (FormatException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'HeadroomCount=" + Request.get("HeadroomCount") + "' contains non-numeric characters"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            catch (OverflowException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'HeadroomCount=" + Request.get("HeadroomCount") + "' is too large or too small for an Int32"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            if (setParamMinProvisionedDesktops)
            {
                AddToBag(Request, "MinProvisionedDesktops", paramMinProvisionedDesktops);
                setParamMinProvisionedDesktops = false;
            }
            try 
            {
                // Last of the Int32 checks. The parameters after it, down to SeSparseThreshold,
                // are copied without checks.
                Convert.ToInt32(Request.get("MinProvisionedDesktops"));
            }
            catch (FormatException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'MinProvisionedDesktops=" + Request.get("MinProvisionedDesktops") + "' contains non-numeric characters"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            catch (OverflowException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'MinProvisionedDesktops=" + Request.get("MinProvisionedDesktops") + "' is too large or too small for an Int32"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            // DeletePolicy and the policy, protocol and Flash strings below are sent unchanged;
            // none is matched against the option lists in their help text.
            if (setParamDeletePolicy)
            {
                AddToBag(Request, "DeletePolicy", paramDeletePolicy);
                setParamDeletePolicy = false;
            }
            if (setParamDnsSuffix)
            {
                AddToBag(Request, "DnsSuffix", paramDnsSuffix);
                setParamDnsSuffix = false;
            }
            if (setParamNamePrefix)
            {
                AddToBag(Request, "NamePrefix", paramNamePrefix);
                setParamNamePrefix = false;
            }
            if (setParamPowerPolicy)
            {
                AddToBag(Request, "PowerPolicy", paramPowerPolicy);
                setParamPowerPolicy = false;
            }
            if (setParamIsProvisioningEnabled)
            {
                AddToBag(Request, "IsProvisioningEnabled", paramIsProvisioningEnabled);
                setParamIsProvisioningEnabled = false;
            }
            if (setParamSuspendProvisioningOnError)
            {
                AddToBag(Request, "SuspendProvisioningOnError", paramSuspendProvisioningOnError);
                setParamSuspendProvisioningOnError = false;
            }
            if (setParamIsUserResetAllowed)
            {
                AddToBag(Request, "IsUserResetAllowed", paramIsUserResetAllowed);
                setParamIsUserResetAllowed = false;
            }
            if (setParamAutoLogoffTime)
            {
                AddToBag(Request, "AutoLogoffTime", paramAutoLogoffTime);
                setParamAutoLogoffTime = false;
            }
            if (setParamAllowMultipleSessions)
            {
                AddToBag(Request, "AllowMultipleSessions", paramAllowMultipleSessions);
                setParamAllowMultipleSessions = false;
            }
            if (setParamFolderId)
            {
                AddToBag(Request, "FolderId", paramFolderId);
                setParamFolderId = false;
            }
            if (setParamDefaultProtocol)
            {
                AddToBag(Request, "DefaultProtocol", paramDefaultProtocol);
                setParamDefaultProtocol = false;
            }
            if (setParamAllowProtocolOverride)
            {
                AddToBag(Request, "AllowProtocolOverride", paramAllowProtocolOverride);
                setParamAllowProtocolOverride = false;
            }
            if (setParamFlashQuality)
            {
                AddToBag(Request, "FlashQuality", paramFlashQuality);
                setParamFlashQuality = false;
            }
            if (setParamFlashThrottling)
            {
                AddToBag(Request, "FlashThrottling", paramFlashThrottling);
                setParamFlashThrottling = false;
            }
            if (setParamUseSeSparseDiskFormat)
            {
                AddToBag(Request, "UseSeSparseDiskFormat", paramUseSeSparseDiskFormat);
                setParamUseSeSparseDiskFormat = false;
            }
            if (setParamSeSparseThreshold)
            {
                AddToBag(Request, "SeSparseThreshold", paramSeSparseThreshold);
                setParamSeSparseThreshold = false;
            }
            // Convert.ToInt64 widens the range compared with the Int32 checks above. For example,
            // '3000000000' passes here, while '9223372036854775808', one above Int64.MaxValue,
            // raises OverflowException. A value of '0' passes as an ordinary number.
            try 
            {
                Convert.ToInt64(Request.get("SeSparseThreshold"));
            }
            catch (FormatException)
            {
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'SeSparseThreshold=" + Request.get("SeSparseThreshold") + "' contains non-numeric characters"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            catch (OverflowException)
            {
                // The message names Int64 to match the wider conversion used for this parameter
                // only.
                WriteError(new ErrorRecord( 
                   new Exception("Parameter 'SeSparseThreshold=" + Request.get("SeSparseThreshold") + "' is too large or too small for an Int64"), 
                   "Invalid argument", 
                   ErrorCategory.InvalidArgument, 
                   this));
                ErrorReported = true;
                return;
            }
            // Added last, with no check, after every numeric check has passed.
            if (setParamNetworkLabelConfigFile)
            {
                AddToBag(Request, "NetworkLabelConfigFile", paramNetworkLabelConfigFile);
                setParamNetworkLabelConfigFile = false;
            }
            // The return value becomes ErrorReported, so a true result from sendRequest is treated
            // as a reported error. It blocks both the reply handling below and every later record
            // in the pipeline.
            ErrorReported = sendRequest("AddAutomaticLinkedClonePool", Request, Response);
            // On that error path, the Response bag is not passed to BatchErrorsAndWarnings for
            // this record.
            if (ErrorReported) {return;}
            // Handles the reply collected in Response, with this label passed as the second
            // argument. The call is reached only when every check passed and sendRequest returned
            // false.
            BatchErrorsAndWarnings(Response, "PowershellService::AddAutomaticLinkedClonePool");
        } 
    }
}
