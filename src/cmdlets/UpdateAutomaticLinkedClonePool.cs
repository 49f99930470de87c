using System;
using System.Management.Automation;
using evteto.view.mfw;

/// <summary>
/// This file contains configuration class for update AutomaticLinkedClonePool cmdlet
/// </summary>
namespace evteto.view.powershell.cmdlets
{
    /// <summary>Modifies the configuration and settings of selected automatically provisioned linked clone
    /// desktop pool.</summary>
    [Cmdlet(VerbsData.Update, "AutomaticLinkedClonePool")]
    public class UpdateAutomaticLinkedClonePool : ViewCmdlet
    {
        /// <summary>
        /// Every parameter has a matching set flag, and only the parameters the caller bound are
        /// added to the request.
        /// </summary>
        private string paramPool_id;
        private bool setParamPool_id;
        /// <summary>
        /// Unique name used to identify this pool.
        /// </summary><para>Type: System.String</para>
        [Parameter(ValueFromPipelineByPropertyName = true,
                   HelpMessage = "Unique name used to identify this pool.")]
        public string Pool_id
        {
            get { return paramPool_id;}
            set { paramPool_id = value; setParamPool_id = true;}
        }

        private string paramDescription;
        private bool setParamDescription;
        /// <summary>
        /// Long description for pool. This description is only shown on the Summary tab 
        /// for a pool within View Administrator.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Long description for pool. " +
                   "This description is only shown on the Summary tab for a pool within View Administrator.")]
        public string Description
        {
            get { return paramDescription;}
            set { paramDescription = value; setParamDescription = true;}
        }

        private string paramDisplayName;
        private bool setParamDisplayName;
        /// <summary>
        /// The display name that users see when they connect to View Client. If the display name is left
        /// blank, the value of pool_id is used.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "The display name that users see when they connect to View Client. " +
                   "If the display name is left blank, the value of pool_id is used.")]
        public string DisplayName
        {
            get { return paramDisplayName;}
            set { paramDisplayName = value; setParamDisplayName = true;}
        }

        /// <summary>
        /// Boolean parameters rely on their set flag to tell an explicit false from an unbound
        /// parameter.
        /// </summary>
        private Boolean paramDisabled;
        private bool setParamDisabled;
        /// <summary>
        /// If disabled, users cannot launch sessions in this pool. Existing sessions are unaffected by 
        /// any change in this value.
        /// </summary><para>Type: System.Boolean</para>
        [Parameter(HelpMessage = "If disabled, users cannot launch sessions in this pool. Existing sessions are unaffected by any change in this value.")]
        public bool Disabled
        {
            get { return paramDisabled;}
            set { paramDisabled = value; setParamDisabled = true;}
        }

        private string paramVc_id;
        private bool setParamVc_id;
        /// <summary>
        /// ID of vCenter server that manages the VMs for this pool. Can be obtained from Get-ViewVC.
        /// </summary><para>Type: System.String</para>
        [Parameter(ValueFromPipelineByPropertyName = true,
                   HelpMessage = "ID of vCenter server that manages the VMs for this pool. Can be obtained from Get-ViewVC.")]
        public string Vc_id
        {
            get { return paramVc_id;}
            set { paramVc_id = value; setParamVc_id = true;}
        }

        private string paramVmFolderPath;
        private bool setParamVmFolderPath;
        /// <summary>
        /// A new folder will be created to store the virtual machines for this desktop pool. Specify a 
        /// location for this new directory as a vCenter folder path.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "A new folder will be created to store the virtual machines for this desktop pool. " +
                   "Specify a location for this new directory as a vCenter folder path.")]
        public string VmFolderPath
        {
            get { return paramVmFolderPath;}
            set { paramVmFolderPath = value; setParamVmFolderPath = true;}
        }

        private string paramResourcePoolPath;
        private bool setParamResourcePoolPath;
        /// <summary>
        /// Path to a resource pool to be used for this desktop pool.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Path to a resource pool to be used for this desktop pool.")]
        public string ResourcePoolPath
        {
            get { return paramResourcePoolPath;}
            set { paramResourcePoolPath = value; setParamResourcePoolPath = true;}
        }

        private string paramParentVmPath;
        private bool setParamParentVmPath;
        /// <summary>
        /// Path to a virtual machine to be used as the parent VM for this desktop pool.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Path to a virtual machine to be used as the parent VM for this desktop pool.")]
        public string ParentVmPath
        {
            get { return paramParentVmPath;}
            set { paramParentVmPath = value; setParamParentVmPath = true;}
        }

        private string paramParentSnapshotPath;
        private bool setParamParentSnapshotPath;
        /// <summary>
        /// Path to the snapshot that is to be used as the image for this desktop pool. This snapshot must 
        /// be on the parent VM.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Path to the snapshot that is to be used as the image for this desktop pool. " +
                   "This snapshot must be on the parent VM.")]
        public string ParentSnapshotPath
        {
            get { return paramParentSnapshotPath;}
            set { paramParentSnapshotPath = value; setParamParentSnapshotPath = true;}
        }

        private string paramDatastoreSpecs;
        private bool setParamDatastoreSpecs;
        /// <summary>
        /// List of datastore specs for storage of desktop VMs and data disks, separated by semicolons using 
        /// the format: '[Overcommit,usage]/path/to/datastore' where the overcommit value can be one of 
        /// 'Conservative', 'Moderate', 'Aggressive', or 'None' and usage can be 'OS,data', 'OS', 'data' or 
        /// 'replica'. Note that specifying datastores with usage of 'OS', or 'Data' only is only permitted 
        /// for Persistent (dedicated) pools where useUserDataDisk is set to true. You must specify at least 
        /// one datastore for each usage type. The datastores that you specify override the previous setting. 
        /// You must specify the existing datastores to retain them for use in this pool.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "List of datastore specs for storage of desktop VMs and data disks, separated by semicolons using the format: " +
                   "'[Overcommit,usage]/path/to/datastore' where the overcommit value can be one of 'Conservative', " +
                   "'Moderate', 'Aggressive', or 'None' and usage can be 'OS,data', 'OS', 'data' or 'replica'. Note " +
                   "that specifying datastores with usage of 'OS', or 'Data' only is only permitted for Persistent " +
                   "(dedicated) pools where useUserDataDisk is set to true. You must specify at least one datastore " +
                   "for each usage type. The datastores that you specify override the previous setting. You must " +
                   "specify the existing datastores to retain them for use in this pool.")]
        public string DatastoreSpecs
        {
            // Sent as one string; the spec format is not parsed here. Per the help text, the list
            // replaces the previous setting, so existing datastores must be listed again to keep
            // them.
            get { return paramDatastoreSpecs;}
            set { paramDatastoreSpecs = value; setParamDatastoreSpecs = true;}
        }

        private string paramComposer_ad_id;
        private bool setParamComposer_ad_id;
        /// <summary>
        /// Composer Domain ID for either QuickPrep or SysPrep, used to configure desktops after they have 
        /// been created. Can be obtained from Get-ComposerDomain.
        /// </summary><para>Type: System.String</para>
        [Parameter(ValueFromPipelineByPropertyName = true,
                   HelpMessage = "Composer Domain ID for either QuickPrep or SysPrep, used to configure " +
                   "desktops after they have been created. Can be obtained from Get-ComposerDomain.")]
        public string Composer_ad_id
        {
            get { return paramComposer_ad_id;}
            set { paramComposer_ad_id = value; setParamComposer_ad_id = true;}
        }

        private string paramOrganizationalUnit;
        private bool setParamOrganizationalUnit;
        /// <summary>
        /// Organizational unit in Active Directory to which new linked clones will be added. For example: CN=Computers
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Organizational unit in Active Directory to which new linked clones will be added. " +
                   "For example: CN=Computers")]
        public string OrganizationalUnit
        {
            get { return paramOrganizationalUnit;}
            set { paramOrganizationalUnit = value; setParamOrganizationalUnit = true;}
        }

        private string paramLogoffScript;
        private bool setParamLogoffScript;
        /// <summary>
        /// Path located on the parent VM to script. QuickPrep can execute scripts on power-off and after creating
        /// new desktops or after a recomposition or refresh event.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Path located on the parent VM to script. " +
                   "QuickPrep can execute scripts on power-off and after creating new desktops or after a recomposition or refresh event.")]
        public string LogoffScript
        {
            get { return paramLogoffScript;}
            set { paramLogoffScript = value; setParamLogoffScript = true;}
        }

        private string paramPostSyncScript;
        private bool setParamPostSyncScript;
        /// <summary>
        /// Path located on the parent VM to script. QuickPrep can execute scripts on power-off and after creating
        /// new desktops or after a recomposition or refresh event.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Path located on the parent VM to script. " +
                   "QuickPrep can execute scripts on power-off and after creating new desktops or after a recomposition or refresh event.")]
        public string PostSyncScript
        {
            get { return paramPostSyncScript;}
            set { paramPostSyncScript = value; setParamPostSyncScript = true;}
        }

        private Boolean paramUsevSphereMode;
        private bool setParamUsevSphereMode;
        /// <summary>
        /// vSphere mode can only be used if all hosts in the selected cluster are running ESX 4.0 
        /// or later. Also, the parent virtual machine must be on an ESX 4.0 host or later.
        /// </summary><para>Type: System.Boolean</para>
        [Parameter(HelpMessage = "vSphere mode can only be used if all hosts in the selected cluster are running ESX 4.0 or later. " +
                   "Also, the parent virtual machine must be on an ESX 4.0 host or later.")]
        public bool UsevSphereMode
        {
            get { return paramUsevSphereMode;}
            set { paramUsevSphereMode = value; setParamUsevSphereMode = true;}
        }

        private string paramRefreshPolicyType;
        private bool setParamRefreshPolicyType;
        /// <summary>
        /// Policy for OS disk refresh after logoff. Can be set to 'Always' or 'Never'. For a custom policy, 
        /// use refreshPolicyDays or refreshPolicyUsage.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Policy for OS disk refresh after logoff. Can be set to 'Always' or 'Never'. For a custom policy, use refreshPolicyDays or refreshPolicyUsage.")]
        public string RefreshPolicyType
        {
            // The allowed values listed here and in DeletePolicy, PowerPolicy, DefaultProtocol,
            // FlashQuality and FlashThrottling are not checked in this cmdlet. Any string is sent
            // as given.
            get { return paramRefreshPolicyType;}
            set { paramRefreshPolicyType = value; setParamRefreshPolicyType = true;}
        }

        private string paramRefreshPolicyDays;
        private bool setParamRefreshPolicyDays;
        /// <summary>
        /// An integer number of days, specifying regularity of OS disk refresh.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "An integer number of days, specifying regularity of OS disk refresh.")]
        public string RefreshPolicyDays
        {
            // Bound as a string, so a non-numeric value binds without error and is rejected later
            // in ProcessRecord with this cmdlet's own message. The other count and size parameters
            // work the same way.
            get { return paramRefreshPolicyDays;}
            set { paramRefreshPolicyDays = value; setParamRefreshPolicyDays = true;}
        }

        private string paramRefreshPolicyUsage;
        private bool setParamRefreshPolicyUsage;
        /// <summary>
        /// Percentage disk utilization. OS disks will be refreshed once this level is reached.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Percentage disk utilization. OS disks will be refreshed once this level is reached.")]
        public string RefreshPolicyUsage
        {
            get { return paramRefreshPolicyUsage;}
            set { paramRefreshPolicyUsage = value; setParamRefreshPolicyUsage = true;}
        }

        private string paramCustomizationSpecName;
        private bool setParamCustomizationSpecName;
        /// <summary>
        /// A Sysprep customization specification name. Note that a customization spec cannot be used
        /// if a logoffScript or postSyncScript has been specified.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "A Sysprep customization specification name. Note that a customization " +
                   "spec cannot be used if a logoffScript or postSyncScript has been specified.")]
        public string CustomizationSpecName
        {
            get { return paramCustomizationSpecName;}
            set { paramCustomizationSpecName = value; setParamCustomizationSpecName = true;}
        }

        private string paramMinimumCount;
        private bool setParamMinimumCount;
        /// <summary>
        /// Minimum number of desktops to be provisioned in this pool.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Minimum number of desktops to be provisioned in this pool.")]
        public string MinimumCount
        {
            get { return paramMinimumCount;}
            set { paramMinimumCount = value; setParamMinimumCount = true;}
        }

        private string paramMaximumCount;
        private bool setParamMaximumCount;
        /// <summary>
        /// Maximum number of desktops to be provisioned in this pool.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Maximum number of desktops to be provisioned in this pool.")]
        public string MaximumCount
        {
            get { return paramMaximumCount;}
            set { paramMaximumCount = value; setParamMaximumCount = true;}
        }

        private string paramHeadroomCount;
        private bool setParamHeadroomCount;
        /// <summary>
        /// Number of spare (powered on) desktops to maintain in this pool.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Number of spare (powered on) desktops to maintain in this pool.")]
        public string HeadroomCount
        {
            get { return paramHeadroomCount;}
            set { paramHeadroomCount = value; setParamHeadroomCount = true;}
        }

        private string paramMinProvisionedDesktops;
        private bool setParamMinProvisionedDesktops;
        /// <summary>
        /// Number of provisioned desktops in the pool to be maintained during View Composer operations
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Number of provisioned desktops in the pool to be maintained during View Composer operations")]
        public string MinProvisionedDesktops
        {
            get { return paramMinProvisionedDesktops;}
            set { paramMinProvisionedDesktops = value; setParamMinProvisionedDesktops = true;}
        }

        private string paramDeletePolicy;
        private bool setParamDeletePolicy;
        /// <summary>
        /// Delete or refresh desktop on logoff. Can be 'Default', 'DeleteOnUse', or 'RefreshOnUse'. 
        /// Not applicable for Persistent (dedicated) pools.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Delete or refresh desktop on logoff. Can be 'Default', 'DeleteOnUse', or 'RefreshOnUse'. " +
                   "Not applicable for Persistent (dedicated) pools.")]
        public string DeletePolicy
        {
            get { return paramDeletePolicy;}
            set { paramDeletePolicy = value; setParamDeletePolicy = true;}
        }

        private string paramDnsSuffix;
        private bool setParamDnsSuffix;
        /// <summary>
        /// DNS suffix for virtual machine names.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "DNS suffix for virtual machine names.")]
	 [Alias("DsnSuffix")]
        public string DnsSuffix
        {
            // The alias lets "DsnSuffix" be used as another name for this parameter.
            get { return paramDnsSuffix;}
            set { paramDnsSuffix = value; setParamDnsSuffix = true;}
        }

        private string paramNamePrefix;
        private bool setParamNamePrefix;
        /// <summary>
        /// Virtual machines will be named according to the specified naming pattern. By default, View Manager appends
        /// a unique number to the specified pattern to provide a unique name for each virtual machine. To place this
        /// unique number elsewhere in the pattern, use '{n}'. (For example: vm-{n}-sales.). See the View 
        /// Administrator's Guide for more naming pattern syntax options.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Virtual machines will be named according to the specified naming pattern. " +
                   "By default, View Manager appends a unique number to the specified pattern to provide a unique " +
                   "name for each virtual machine. To place this unique number elsewhere in the pattern, use '{n}'. " +
                   "(For example: vm-{n}-sales.). See the EvteTo View Administrator's Guide for more naming pattern syntax options.")]
        public string NamePrefix
        {
            get { return paramNamePrefix;}
            set { paramNamePrefix = value; setParamNamePrefix = true;}
        }

        private string paramPowerPolicy;
        private bool setParamPowerPolicy;
        /// <summary>
        /// Remote desktop power policy. Can be set to 'AlwaysOn', 'Suspend', 'PowerOff', or 'RemainOn'.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Remote desktop power policy. Can be set to 'AlwaysOn', 'Suspend', 'PowerOff', or 'RemainOn'.")]
        public string PowerPolicy
        {
            get { return paramPowerPolicy;}
            set { paramPowerPolicy = value; setParamPowerPolicy = true;}
        }

        private Boolean paramIsProvisioningEnabled;
        private bool setParamIsProvisioningEnabled;
        /// <summary>
        /// Whether to enable provisioning for this pool.
        /// </summary><para>Type: System.Boolean</para>
        [Parameter(HelpMessage = "Whether to enable provisioning for this pool.")]
        public bool IsProvisioningEnabled
        {
            get { return paramIsProvisioningEnabled;}
            set { paramIsProvisioningEnabled = value; setParamIsProvisioningEnabled = true;}
        }

        private Boolean paramSuspendProvisioningOnError;
        private bool setParamSuspendProvisioningOnError;
        /// <summary>
        /// Whether provisioning of this pool should be stopped if an error occurs.
        /// </summary><para>Type: System.Boolean</para>
        [Parameter(HelpMessage = "Whether provisioning of this pool should be stopped if an error occurs.")]
        public bool SuspendProvisioningOnError
        {
            get { return paramSuspendProvisioningOnError;}
            set { paramSuspendProvisioningOnError = value; setParamSuspendProvisioningOnError = true;}
        }

        private Boolean paramIsUserResetAllowed;
        private bool setParamIsUserResetAllowed;
        /// <summary>
        /// Whether users should be allowed to reset their desktops.
        /// </summary><para>Type: System.Boolean</para>
        [Parameter(HelpMessage = "Whether users should be allowed to reset their desktops.")]
        public bool IsUserResetAllowed
        {
            get { return paramIsUserResetAllowed;}
            set { paramIsUserResetAllowed = value; setParamIsUserResetAllowed = true;}
        }

        private string paramDataDiskLetter;
        private bool setParamDataDiskLetter;
        /// <summary>
        /// Drive letter for user data disk. You must specify an uppercase letter for the persistent disk.
        /// Do not use a drive letter, such as A, B, or C, that already exists on the parent
        /// virtual machine or that conflicts with a drive letter for a network-mounted drive.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Drive letter for user data disk. You must specify an uppercase letter for the persistent disk. " +
                   "Do not use a drive letter, such as A, B, or C, that already exists on the parent virtual machine or " +
                   "that conflicts with a drive letter for a network-mounted drive.")]
        public string DataDiskLetter
        {
            // Neither the letter nor its case is checked before sending.
            get { return paramDataDiskLetter;}
            set { paramDataDiskLetter = value; setParamDataDiskLetter = true;}
        }

        private string paramDataDiskSize;
        private bool setParamDataDiskSize;
        /// <summary>
        /// Size of user data disk in MB.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Size of user data disk in MB.")]
        public string DataDiskSize
        {
            get { return paramDataDiskSize;}
            set { paramDataDiskSize = value; setParamDataDiskSize = true;}
        }

        private string paramTempDiskSize;
        private bool setParamTempDiskSize;
        /// <summary>
        /// Size of temporary disk in MB.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Size of temporary disk in MB.")]
        public string TempDiskSize
        {
            get { return paramTempDiskSize;}
            set { paramTempDiskSize = value; setParamTempDiskSize = true;}
        }

        private string paramAutoLogoffTime;
        private bool setParamAutoLogoffTime;
        /// <summary>
        /// Time after a desktop session has disconnected before that session is automatically logged off. Can be 
        /// 'Never', 'Immediately', or an integer number of minutes.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Time after a desktop session has disconnected before that session is automatically logged off. " +
                   "Can be 'Never', 'Immediately', or an integer number of minutes.")]
        public string AutoLogoffTime
        {
            // Kept as a string because it can be 'Never', 'Immediately' or a number of minutes. It
            // gets no numeric check.
            get { return paramAutoLogoffTime;}
            set { paramAutoLogoffTime = value; setParamAutoLogoffTime = true;}
        }

        private Boolean paramAllowMultipleSessions;
        private bool setParamAllowMultipleSessions;
        /// <summary>
        /// Allow multiple sessions per user. NonPersistent (floating) pools only.
        /// </summary><para>Type: System.Boolean</para>
        [Parameter(HelpMessage = "Allow multiple sessions per user. NonPersistent (floating) pools only.")]
        public bool AllowMultipleSessions
        {
            get { return paramAllowMultipleSessions;}
            set { paramAllowMultipleSessions = value; setParamAllowMultipleSessions = true;}
        }

        private string paramFolderId;
        private bool setParamFolderId;
        /// <summary>
        /// View folder for this pool. View folders can organize the pools in your organization. 
        /// They can also be used for delegated administration.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "View folder for this pool. View folders can organize the pools " +
                   "in your organization. They can also be used for delegated administration.")]
        public string FolderId
        {
            get { return paramFolderId;}
            set { paramFolderId = value; setParamFolderId = true;}
        }

        private string paramDefaultProtocol;
        private bool setParamDefaultProtocol;
        /// <summary>
        /// The default display protocol for this pool. Can be 'RDP', 'PCOIP' or 'BLAST'.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "The default display protocol for this pool. Can be 'RDP', 'PCOIP' or 'BLAST'.")]
        public string DefaultProtocol
        {
            get { return paramDefaultProtocol;}
            set { paramDefaultProtocol = value; setParamDefaultProtocol = true;}
        }

        private Boolean paramAllowProtocolOverride;
        private bool setParamAllowProtocolOverride;
        /// <summary>
        /// Whether to allow users to choose the protocol for their desktop sessions.
        /// </summary><para>Type: System.Boolean</para>
        [Parameter(HelpMessage = "Whether to allow users to choose the protocol for their desktop sessions.")]
        public bool AllowProtocolOverride
        {
            get { return paramAllowProtocolOverride;}
            set { paramAllowProtocolOverride = value; setParamAllowProtocolOverride = true;}
        }

        private string paramFlashQuality;
        private bool setParamFlashQuality;
        /// <summary>
        /// Adobe Flash quality. This setting determines the image quality for rendering flash movies. Can be
        /// 'NO_CONTROL', 'LOW', 'MEDIUM', or 'HIGH'. Lower quality results in less bandwidth usage.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Adobe Flash quality. This setting determines the image quality for rendering flash movies. " +
                   "Can be 'NO_CONTROL', 'LOW', 'MEDIUM', or 'HIGH'. Lower quality results in less bandwidth usage.")]
        public string FlashQuality
        {
            get { return paramFlashQuality;}
            set { paramFlashQuality = value; setParamFlashQuality = true;}
        }

        private string paramFlashThrottling;
        private bool setParamFlashThrottling;
        /// <summary>
        /// Adobe Flash throttling. This setting affects the frame rate of the flash movie. If enabled, the number
        /// of frames per second is reduced based on the aggressiveness level. Can be 'DISABLED', 'CONSERVATIVE',
        /// 'MODERATE', or 'AGGRESSIVE'. More aggressive throttling results in less bandwidth usage.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Adobe Flash throttling. This setting affects the frame rate of the flash movie. " +
                   "If enabled, the number of frames per second is reduced based on the aggressiveness level. " +
                   "Can be 'DISABLED', 'CONSERVATIVE', 'MODERATE', or 'AGGRESSIVE'. " +
                   "More aggressive throttling results in less bandwidth usage.")]
        public string FlashThrottling
        {
            get { return paramFlashThrottling;}
            set { paramFlashThrottling = value; setParamFlashThrottling = true;}
        }

        private string paramSeSparseThreshold;
        private bool setParamSeSparseThreshold;
        /// <summary>
        /// Space reclamation threshold in GB.Use 0 to disable.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "Space reclamation threshold in GB." +
                   "Use 0 to disable.")]

        public string SeSparseThreshold
        {
            // Checked later as Int64 rather than Int32, so values above 2147483647 are accepted.
            // Per the help text, 0 disables reclamation.
            get { return paramSeSparseThreshold;}
            set { paramSeSparseThreshold = value; setParamSeSparseThreshold = true;}
        }

        private string paramNetworkLabelConfigFile;
        private bool setParamNetworkLabelConfigFile;
        /// <summary>
        /// File Location for the Network Label configuration file for the cluster and the base VM.
        /// </summary><para>Type: System.String</para>
        [Parameter(HelpMessage = "File Location for the Network Label configuration file " +
                   "for the cluster and the base VM.")]
        public string NetworkLabelConfigFile
        {
            get { return paramNetworkLabelConfigFile;}
            set { paramNetworkLabelConfigFile = value; setParamNetworkLabelConfigFile = true;}
        }

        private bool ErrorReported;

        PropertyBag Response = new PropertyBag();

        /// <summary>
        /// Intentionally empty. All work happens in ProcessRecord, so each pipeline record sends
        /// its own update request.
        /// </summary>
        protected override void BeginProcessing()
        {
        }

        protected override void ProcessRecord()
        {
            // Once a validation or request fails, ErrorReported stays set and every later pipeline
            // record is skipped.
            if (ErrorReported){
                return;
            }
            // Every check below returns before sendRequest, so a rejected value sends nothing and
            // the partly filled requestBag is dropped. The length limits are Pool_id 64,
            // Description 1024 and DisplayName 256 characters.
            PropertyBag requestBag = new PropertyBag();
            // Validate:
            if ((paramPool_id != null) && (paramPool_id.Length > 64)) {
                // The length is checked on the stored value even when Pool_id was not bound for
                // this record, so a value kept from an earlier record is checked again.
                WriteError(new ErrorRecord(new Exception("Parameter 'Pool_id' exceeds the specified maximum length."),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }
            // add 'New Value' only if specified
            if (setParamPool_id){
                AddToBag(requestBag, "Pool_id", paramPool_id);
                // Only the pipeline-bindable parameters (Pool_id, Vc_id and Composer_ad_id) clear
                // their flag, so a piped record must supply them again. The other flags stay set,
                // and their values are resent with every record.
                setParamPool_id = false;
            }

            // Optional. Validate:
            if ((paramDescription != null) && (paramDescription.Length > 1024)) {
                WriteError(new ErrorRecord(new Exception("Parameter 'Description' exceeds the specified maximum length."),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }
            // add 'New Value' only if specified
            if (setParamDescription){
                AddToBag(requestBag, "Description", paramDescription);
            }

            // Optional. Validate:
            if ((paramDisplayName != null) && (paramDisplayName.Length > 256)) {
                WriteError(new ErrorRecord(new Exception("Parameter 'DisplayName' exceeds the specified maximum length."),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }
            // add 'New Value' only if specified
            if (setParamDisplayName){
                AddToBag(requestBag, "DisplayName", paramDisplayName);
            }

            // add 'New Value' only if specified
            if (setParamDisabled){
                AddToBag(requestBag, "Disabled", paramDisabled);
            }

            // add 'New Value' only if specified
            if (setParamVc_id){
                AddToBag(requestBag, "Vc_id", paramVc_id);
                setParamVc_id = false;
            }

            // add 'New Value' only if specified
            if (setParamVmFolderPath){
                AddToBag(requestBag, "VmFolderPath", paramVmFolderPath);
            }

            // add 'New Value' only if specified
            if (setParamResourcePoolPath){
                AddToBag(requestBag, "ResourcePoolPath", paramResourcePoolPath);
            }

            // add 'New Value' only if specified
            if (setParamParentVmPath){
                AddToBag(requestBag, "ParentVmPath", paramParentVmPath);
            }

            // add 'New Value' only if specified
            if (setParamParentSnapshotPath){
                AddToBag(requestBag, "ParentSnapshotPath", paramParentSnapshotPath);
            }

            // add 'New Value' only if specified
            if (setParamDatastoreSpecs){
                AddToBag(requestBag, "DatastoreSpecs", paramDatastoreSpecs);
            }

            // add 'New Value' only if specified
            if (setParamComposer_ad_id){
                AddToBag(requestBag, "Composer_ad_id", paramComposer_ad_id);
                setParamComposer_ad_id = false;
            }

            // add 'New Value' only if specified
            if (setParamOrganizationalUnit){
                AddToBag(requestBag, "OrganizationalUnit", paramOrganizationalUnit);
            }

            // add 'New Value' only if specified
            if (setParamLogoffScript){
                AddToBag(requestBag, "LogoffScript", paramLogoffScript);
            }

            // add 'New Value' only if specified
            if (setParamPostSyncScript){
                AddToBag(requestBag, "PostSyncScript", paramPostSyncScript);
            }

            // add 'New Value' only if specified
            if (setParamUsevSphereMode){
                AddToBag(requestBag, "UsevSphereMode", paramUsevSphereMode);
            }

            // add 'New Value' only if specified
            if (setParamRefreshPolicyType){
                AddToBag(requestBag, "RefreshPolicyType", paramRefreshPolicyType);
            }

            // Optional. Validate:
            if (setParamRefreshPolicyDays){
                AddToBag(requestBag, "RefreshPolicyDays", paramRefreshPolicyDays);
            }
            // The value is read back from requestBag, so the check sees exactly what would be
            // sent. The converted number is discarded; only the exceptions matter. For example,
            // "1.5" raises FormatException and "3000000000" raises OverflowException. The check
            // sits outside the if above, so it runs whether or not the parameter was bound.
            try {
                Convert.ToInt32(requestBag.get("RefreshPolicyDays"));
            } catch (System.FormatException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'RefreshPolicyDays=" + requestBag.get("RefreshPolicyDays") + "' contains non-numeric characters"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            } catch (System.OverflowException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'RefreshPolicyDays=" + requestBag.get("RefreshPolicyDays") + "' is too large or too small for an Int32"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }

            // Optional. Validate:
            if (setParamRefreshPolicyUsage){
                AddToBag(requestBag, "RefreshPolicyUsage", paramRefreshPolicyUsage);
            }
            try {
                // Only the format and the Int32 range are checked. A percentage such as "150" or
                // "-5" passes here.
                Convert.ToInt32(requestBag.get("RefreshPolicyUsage"));
            } catch (System.FormatException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'RefreshPolicyUsage=" + requestBag.get("RefreshPolicyUsage") + "' contains non-numeric characters"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            } catch (System.OverflowException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'RefreshPolicyUsage=" + requestBag.get("RefreshPolicyUsage") + "' is too large or too small for an Int32"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }

            // add 'New Value' only if specified
            if (setParamCustomizationSpecName){
                AddToBag(requestBag, "CustomizationSpecName", paramCustomizationSpecName);
            }

            // Optional. Validate:
            if (setParamMinimumCount){
                AddToBag(requestBag, "MinimumCount", paramMinimumCount);
            }
            try {
                // No ordering between MinimumCount, MaximumCount, HeadroomCount and
                // MinProvisionedDesktops is enforced here. Each value is checked on its own.
                Convert.ToInt32(requestBag.get("MinimumCount"));
            } catch (System.FormatException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'MinimumCount=" + requestBag.get("MinimumCount") + "' contains non-numeric characters"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            } catch (System.OverflowException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'MinimumCount=" + requestBag.get("MinimumCount") + "' is too large or too small for an Int32"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }

            // Optional. Validate:
            if (setParamMaximumCount){
                AddToBag(requestBag, "MaximumCount", paramMaximumCount);
            }
            try {
                Convert.ToInt32(requestBag.get("MaximumCount"));
            } catch (System.FormatException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'MaximumCount=" + requestBag.get("MaximumCount") + "' contains non-numeric characters"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            } catch (System.OverflowException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'MaximumCount=" + requestBag.get("MaximumCount") + "' is too large or too small for an Int32"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }

            // Optional. Validate:
            if (setParamHeadroomCount){
                AddToBag(requestBag, "HeadroomCount", paramHeadroomCount);
            }
            try {
                Convert.ToInt32(requestBag.get("HeadroomCount"));
            } catch (System.FormatException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'HeadroomCount=" + requestBag.get("HeadroomCount") + "' contains non-numeric characters"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            } catch (System.OverflowException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'HeadroomCount=" + requestBag.get("HeadroomCount") + "' is too large or too small for an Int32"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }

            // Optional. Validate:
            if (setParamMinProvisionedDesktops){
                AddToBag(requestBag, "MinProvisionedDesktops", paramMinProvisionedDesktops);
            }
            try {
                Convert.ToInt32(requestBag.get("MinProvisionedDesktops"));
            } catch (System.FormatException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'MinProvisionedDesktops=" + requestBag.get("MinProvisionedDesktops") + "' contains non-numeric characters"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            } catch (System.OverflowException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'MinProvisionedDesktops=" + requestBag.get("MinProvisionedDesktops") + "' is too large or too small for an Int32"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }

            // add 'New Value' only if specified
            if (setParamDeletePolicy){
                AddToBag(requestBag, "DeletePolicy", paramDeletePolicy);
            }

            // add 'New Value' only if specified
            if (setParamDnsSuffix){
                AddToBag(requestBag, "DnsSuffix", paramDnsSuffix);
            }

            // add 'New Value' only if specified
            if (setParamNamePrefix){
                AddToBag(requestBag, "NamePrefix", paramNamePrefix);
            }

            // add 'New Value' only if specified
            if (setParamPowerPolicy){
                AddToBag(requestBag, "PowerPolicy", paramPowerPolicy);
            }

            // add 'New Value' only if specified
            if (setParamIsProvisioningEnabled){
                AddToBag(requestBag, "IsProvisioningEnabled", paramIsProvisioningEnabled);
            }

            // add 'New Value' only if specified
            if (setParamSuspendProvisioningOnError){
                AddToBag(requestBag, "SuspendProvisioningOnError", paramSuspendProvisioningOnError);
            }

            // add 'New Value' only if specified
            if (setParamIsUserResetAllowed){
                AddToBag(requestBag, "IsUserResetAllowed", paramIsUserResetAllowed);
            }

            // add 'New Value' only if specified
            if (setParamDataDiskLetter){
                AddToBag(requestBag, "DataDiskLetter", paramDataDiskLetter);
            }

            // Optional. Validate:
            if (setParamDataDiskSize){
                AddToBag(requestBag, "DataDiskSize", paramDataDiskSize);
            }
            try {
                // A size in MB must fit in an Int32, so "2147483648" is rejected.
                Convert.ToInt32(requestBag.get("DataDiskSize"));
            } catch (System.FormatException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'DataDiskSize=" + requestBag.get("DataDiskSize") + "' contains non-numeric characters"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            } catch (System.OverflowException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'DataDiskSize=" + requestBag.get("DataDiskSize") + "' is too large or too small for an Int32"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }

            // Optional. Validate:
            if (setParamTempDiskSize){
                AddToBag(requestBag, "TempDiskSize", paramTempDiskSize);
            }
            try {
                Convert.ToInt32(requestBag.get("TempDiskSize"));
            } catch (System.FormatException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'TempDiskSize=" + requestBag.get("TempDiskSize") + "' contains non-numeric characters"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            } catch (System.OverflowException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'TempDiskSize=" + requestBag.get("TempDiskSize") + "' is too large or too small for an Int32"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }

            // add 'New Value' only if specified
            if (setParamAutoLogoffTime){
                AddToBag(requestBag, "AutoLogoffTime", paramAutoLogoffTime);
            }

            // add 'New Value' only if specified
            if (setParamAllowMultipleSessions){
                AddToBag(requestBag, "AllowMultipleSessions", paramAllowMultipleSessions);
            }

            // add 'New Value' only if specified
            if (setParamFolderId){
                AddToBag(requestBag, "FolderId", paramFolderId);
            }

            // add 'New Value' only if specified
            if (setParamDefaultProtocol){
                AddToBag(requestBag, "DefaultProtocol", paramDefaultProtocol);
            }

            // add 'New Value' only if specified
            if (setParamAllowProtocolOverride){
                AddToBag(requestBag, "AllowProtocolOverride", paramAllowProtocolOverride);
            }

            // add 'New Value' only if specified
            if (setParamFlashQuality){
                AddToBag(requestBag, "FlashQuality", paramFlashQuality);
            }

            // add 'New Value' only if specified
            if (setParamFlashThrottling){
                AddToBag(requestBag, "FlashThrottling", paramFlashThrottling);
            }

            // Optional. Validate:
            if (setParamSeSparseThreshold){
                AddToBag(requestBag, "SeSparseThreshold", paramSeSparseThreshold);
            }
            try {
                // Int64 accepts values up to 9223372036854775807. "9223372036854775808" raises
                // OverflowException.
                Convert.ToInt64(requestBag.get("SeSparseThreshold"));
            } catch (System.FormatException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'SeSparseThreshold=" + requestBag.get("SeSparseThreshold") + "' contains non-numeric characters"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            } catch (System.OverflowException) {
                WriteError(new ErrorRecord(new Exception("Parameter 'SeSparseThreshold=" + requestBag.get("SeSparseThreshold") + "' is too large or too small for an Int64"),
                    "Invalid argument", ErrorCategory.InvalidArgument, this));
                ErrorReported = true;
                return;
            }

            // add 'New Value' only if specified
            if (setParamNetworkLabelConfigFile){
                AddToBag(requestBag, "NetworkLabelConfigFile", paramNetworkLabelConfigFile);
            }

            // Sent once per pipeline record, and only after every check above has passed.
            ErrorReported = sendRequest("UpdateAutomaticLinkedClonePool", requestBag, Response);
            if (ErrorReported) {
                return;
            }

            // Results reach the user only as errors and warnings; no object is written to the
            // pipeline.
            BatchErrorsAndWarnings(Response, "PowershellService::UpdateAutomaticLinkedClonePool");
        }
    }
}
