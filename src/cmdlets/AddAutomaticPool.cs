/*
 * A PowerShell cmdlet that collects the settings for a new automatic desktop pool into a
 * PropertyBag and submits them as an "AddAutomaticPool" request through the ViewCmdlet base class.
 * Each parameter property stores its value and raises a paired "set" flag. ProcessRecord copies
 * only the flagged values into a fresh bag and clears each flag as it goes, so a later pipeline
 * record carries only the values bound again for it. Three string lengths and three count values
 * are checked along the way. A failed check writes an error record and sets ErrorReported, after
 * which every later ProcessRecord call returns at once. The single Response bag is passed to
 * sendRequest and then to BatchErrorsAndWarnings.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   /// <summary>
   /// Registers the class with PowerShell under the verb Add and the noun AutomaticPool, so it is
   /// invoked as Add-AutomaticPool; all of its work happens per record in ProcessRecord.
   /// </summary>
   [Cmdlet(VerbsCommon.Add, "AutomaticPool")]
   public class AddAutomaticPool : ViewCmdlet {
      [System.Management.Automation.ParameterAttribute(HelpMessage="Unique name used to identify this pool.")]
      public System.String Pool_id
      {
         // The getter returns the stored value even after ProcessRecord has cleared the flag, so
         // the value can outlive the record it was bound for.
         get { return paramPool_id;}
         // Every parameter setter follows this pattern: it stores the value and marks it as
         // supplied. ProcessRecord reads only the flag to decide whether the value goes into the
         // request.
         set { paramPool_id = value; setParamPool_id = true; }
      }
      /// <summary>
      /// The backing value for Pool_id. ProcessRecord rejects it when it is longer than 64
      /// characters, and it checks the stored value on every record, even when it was not rebound.
      /// </summary>
      private System.String paramPool_id;
      /// <summary>
      /// This flag is true only between binding and the next ProcessRecord, which sends the value
      /// and resets the flag to false.
      /// </summary>
      private System.Boolean setParamPool_id;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Long description for pool. This description is only shown on the Summary tab for a pool within View Administrator.")]
      public System.String Description
      {
         get { return paramDescription;}
         set { paramDescription = value; setParamDescription = true; }
      }
      private System.String paramDescription;
      private System.Boolean setParamDescription;

      [System.Management.Automation.ParameterAttribute(HelpMessage="The display name that users see when they connect to View Client. If the display name is left blank, the value of pool_id is used.")]
      public System.String DisplayName
      {
         get { return paramDisplayName;}
         set { paramDisplayName = value; setParamDisplayName = true; }
      }
      private System.String paramDisplayName;
      private System.Boolean setParamDisplayName;

      [System.Management.Automation.ParameterAttribute(HelpMessage="If disabled, users cannot launch sessions in this pool. Existing sessions are unaffected by any change in this value.")]
      public System.Boolean Disabled
      {
         get { return paramDisabled;}
         set { paramDisabled = value; setParamDisabled = true; }
      }
      private System.Boolean paramDisabled;
      private System.Boolean setParamDisabled;

      /// <summary>
      /// ValueFromPipelineByPropertyName lets a piped object with a property named threedRender
      /// bind here. Vc_id, below, is the only other parameter that can bind this way. The value is
      /// passed on unvalidated as one of the listed strings.
      /// </summary>
      [System.Management.Automation.ParameterAttribute(ValueFromPipelineByPropertyName=true, HelpMessage="3d render options, can be set to values \'vgpu\', \'usevc\', \'software\', \'hardware\', \'auto\', and \'disabled\'.")]
      public System.String threedRender
      {
         get { return paramthreedRender;}
         set { paramthreedRender = value; setParamthreedRender = true; }
      }
      private System.String paramthreedRender;
      private System.Boolean setParamthreedRender;

      /// <summary>
      /// Because it binds by property name from the pipeline, piping objects that expose a Vc_id
      /// property fills this parameter once per record. The flag makes each record send its own
      /// Vc_id.
      /// </summary>
      [System.Management.Automation.ParameterAttribute(ValueFromPipelineByPropertyName=true, HelpMessage="ID of vCenter server that manages the VMs for this pool. Can be obtained from Get-ViewVC.")]
      public System.String Vc_id
      {
         get { return paramVc_id;}
         set { paramVc_id = value; setParamVc_id = true; }
      }
      private System.String paramVc_id;
      private System.Boolean setParamVc_id;

      [System.Management.Automation.ParameterAttribute(HelpMessage="User assignment mode. Can be \'Persistent\' or \'NonPersistent\'. In Persistent (dedicated) pools, users receive the same desktops every time they log into the pool. In NonPersistent (floating) pools, users receive desktops picked randomly from the pool each time they log in.")]
      public System.String Persistence
      {
         get { return paramPersistence;}
         set { paramPersistence = value; setParamPersistence = true; }
      }
      private System.String paramPersistence;
      private System.Boolean setParamPersistence;

      [System.Management.Automation.ParameterAttribute(HelpMessage="A new folder will be created to store the virtual machines for this desktop pool. Specify a location for this new directory as a vCenter folder path.")]
      public System.String VmFolderPath
      {
         get { return paramVmFolderPath;}
         set { paramVmFolderPath = value; setParamVmFolderPath = true; }
      }
      private System.String paramVmFolderPath;
      private System.Boolean setParamVmFolderPath;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Path to a resource pool to be used for this desktop pool.")]
      public System.String ResourcePoolPath
      {
         get { return paramResourcePoolPath;}
         set { paramResourcePoolPath = value; setParamResourcePoolPath = true; }
      }
      private System.String paramResourcePoolPath;
      private System.Boolean setParamResourcePoolPath;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Path to a template from which to deploy virtual machines for this pool.")]
      public System.String TemplatePath
      {
         get { return paramTemplatePath;}
         set { paramTemplatePath = value; setParamTemplatePath = true; }
      }
      private System.String paramTemplatePath;
      private System.Boolean setParamTemplatePath;

      /// <summary>
      /// The semicolon-separated list is added to the request as one unsplit string, exactly as
      /// typed; this cmdlet neither splits nor checks the individual paths.
      /// </summary>
      [System.Management.Automation.ParameterAttribute(HelpMessage="List of datastore paths for use in this pool, separated by semicolons. For example: \'/path/to/datastore1;/path/to/datastore2;/path/to/datastore3\'")]
      public System.String DataStorePaths
      {
         get { return paramDataStorePaths;}
         set { paramDataStorePaths = value; setParamDataStorePaths = true; }
      }
      private System.String paramDataStorePaths;
      private System.Boolean setParamDataStorePaths;

      [System.Management.Automation.ParameterAttribute(HelpMessage="A Sysprep customization specification name, used to configure desktops after they have been created.")]
      public System.String CustomizationSpecName
      {
         get { return paramCustomizationSpecName;}
         set { paramCustomizationSpecName = value; setParamCustomizationSpecName = true; }
      }
      private System.String paramCustomizationSpecName;
      private System.Boolean setParamCustomizationSpecName;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Minimum number of desktops to be provisioned in this pool.")]
      public System.String MinimumCount
      {
         get { return paramMinimumCount;}
         set { paramMinimumCount = value; setParamMinimumCount = true; }
      }
      private System.String paramMinimumCount;
      private System.Boolean setParamMinimumCount;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Maximum number of desktops to be provisioned in this pool.")]
      public System.String MaximumCount
      {
         get { return paramMaximumCount;}
         set { paramMaximumCount = value; setParamMaximumCount = true; }
      }
      private System.String paramMaximumCount;
      private System.Boolean setParamMaximumCount;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Number of spare (powered on) desktops to maintain in this pool.")]
      public System.String HeadroomCount
      {
         get { return paramHeadroomCount;}
         set { paramHeadroomCount = value; setParamHeadroomCount = true; }
      }
      private System.String paramHeadroomCount;
      private System.Boolean setParamHeadroomCount;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Delete or refresh desktop on logoff. Can be \'Default\', \'DeleteOnUse\', or \'RefreshOnUse\'. Not applicable for Persistent (dedicated) pools.")]
      public System.String DeletePolicy
      {
         get { return paramDeletePolicy;}
         set { paramDeletePolicy = value; setParamDeletePolicy = true; }
      }
      private System.String paramDeletePolicy;
      private System.Boolean setParamDeletePolicy;

      /// <summary>
      /// The alias lets the parameter also be bound under the name DsnSuffix; both names set the
      /// same backing field and flag.
      /// </summary>
      [System.Management.Automation.AliasAttribute(new String[]
               {
                  "DsnSuffix"
               })]
      [System.Management.Automation.ParameterAttribute(HelpMessage="DNS suffix for virtual machine names.")]
      public System.String DnsSuffix
      {
         get { return paramDnsSuffix;}
         set { paramDnsSuffix = value; setParamDnsSuffix = true; }
      }
      private System.String paramDnsSuffix;
      private System.Boolean setParamDnsSuffix;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Virtual machines will be named according to the specified naming pattern. By default, View Manager appends a unique number to the specified pattern to provide a unique name for each virtual machine. To place this unique number elsewhere in the pattern, use \'{n}\'. (For example: vm-{n}-sales.). See the EvteTo View Administrator\'s Guide for more naming pattern syntax options.")]
      public System.String NamePrefix
      {
         get { return paramNamePrefix;}
         set { paramNamePrefix = value; setParamNamePrefix = true; }
      }
      private System.String paramNamePrefix;
      private System.Boolean setParamNamePrefix;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Remote desktop power policy. Can be set to \'AlwaysOn\', \'Suspend\', \'PowerOff\', or \'RemainOn\'.")]
      public System.String PowerPolicy
      {
         get { return paramPowerPolicy;}
         set { paramPowerPolicy = value; setParamPowerPolicy = true; }
      }
      private System.String paramPowerPolicy;
      private System.Boolean setParamPowerPolicy;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Whether to enable provisioning for this pool.")]
      public System.Boolean IsProvisioningEnabled
      {
         get { return paramIsProvisioningEnabled;}
         set { paramIsProvisioningEnabled = value; setParamIsProvisioningEnabled = true; }
      }
      private System.Boolean paramIsProvisioningEnabled;
      private System.Boolean setParamIsProvisioningEnabled;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Whether provisioning of this pool should be stopped if an error occurs.")]
      public System.Boolean SuspendProvisioningOnError {
         get { return paramSuspendProvisioningOnError; }
         set { paramSuspendProvisioningOnError = value; setParamSuspendProvisioningOnError = true; }
      }
      private System.Boolean paramSuspendProvisioningOnError;
      private System.Boolean setParamSuspendProvisioningOnError;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Whether a VM should be powered once it has been cloned.")]
      public System.Boolean StartClone {
         get { return paramStartClone; }
         set { paramStartClone = value; setParamStartClone = true; }
      }
      private System.Boolean paramStartClone;
      private System.Boolean setParamStartClone;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Whether users should be allowed to reset their desktops.")]
      public System.Boolean IsUserResetAllowed
      {
         get { return paramIsUserResetAllowed;}
         set { paramIsUserResetAllowed = value; setParamIsUserResetAllowed = true; }
      }
      private System.Boolean paramIsUserResetAllowed;
      private System.Boolean setParamIsUserResetAllowed;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Time after a desktop session has disconnected before that session is automatically logged off. Can be \'Never\', \'Immediately\', or an integer number of minutes.")]
      public System.String AutoLogoffTime
      {
         get { return paramAutoLogoffTime;}
         set { paramAutoLogoffTime = value; setParamAutoLogoffTime = true; }
      }
      private System.String paramAutoLogoffTime;
      private System.Boolean setParamAutoLogoffTime;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Allow multiple sessions per user. NonPersistent (floating) pools only.")]
      public System.Boolean AllowMultipleSessions
      {
         get { return paramAllowMultipleSessions;}
         set { paramAllowMultipleSessions = value; setParamAllowMultipleSessions = true; }
      }
      private System.Boolean paramAllowMultipleSessions;
      private System.Boolean setParamAllowMultipleSessions;

      [System.Management.Automation.ParameterAttribute(HelpMessage="View folder for this pool. View folders can organize the pools in your organization. They can also be used for delegated administration.")]
      public System.String FolderId
      {
         get { return paramFolderId;}
         set { paramFolderId = value; setParamFolderId = true; }
      }
      private System.String paramFolderId;
      private System.Boolean setParamFolderId;

      [System.Management.Automation.ParameterAttribute(HelpMessage="The default display protocol for this pool. Can be \'RDP\', \'PCOIP\' or \'BLAST\'.")]
      public System.String DefaultProtocol
      {
         get { return paramDefaultProtocol;}
         set { paramDefaultProtocol = value; setParamDefaultProtocol = true; }
      }
      private System.String paramDefaultProtocol;
      private System.Boolean setParamDefaultProtocol;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Whether to allow users to choose the protocol for their desktop sessions.")]
      public System.Boolean AllowProtocolOverride
      {
         get { return paramAllowProtocolOverride;}
         set { paramAllowProtocolOverride = value; setParamAllowProtocolOverride = true; }
      }
      private System.Boolean paramAllowProtocolOverride;
      private System.Boolean setParamAllowProtocolOverride;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Adobe Flash quality. This setting determines the image quality for rendering flash movies. Can be \'NO_CONTROL\', \'LOW\', \'MEDIUM\', or \'HIGH\'. Lower quality results in less bandwidth usage.")]
      public System.String FlashQuality
      {
         get { return paramFlashQuality;}
         set { paramFlashQuality = value; setParamFlashQuality = true; }
      }
      private System.String paramFlashQuality;
      private System.Boolean setParamFlashQuality;

      [System.Management.Automation.ParameterAttribute(HelpMessage="Adobe Flash throttling. This setting affects the frame rate of the flash movie. If enabled, the number of frames per second is reduced based on the aggressiveness level. Can be \'DISABLED\', \'CONSERVATIVE\', \'MODERATE\', or \'AGGRESSIVE\'. More aggressive throttling results in less bandwidth usage.")]
      public System.String FlashThrottling
      {
         get { return paramFlashThrottling;}
         set { paramFlashThrottling = value; setParamFlashThrottling = true; }
      }
      private System.String paramFlashThrottling;
      private System.Boolean setParamFlashThrottling;

      [System.Management.Automation.ParameterAttribute(HelpMessage="File Location for the Network Label configuration file for the cluster and the base VM template.")]
      public System.String NetworkLabelConfigFile
      {
         get { return paramNetworkLabelConfigFile;}
         set { paramNetworkLabelConfigFile = value; setParamNetworkLabelConfigFile = true; }
      }
      private System.String paramNetworkLabelConfigFile;
      private System.Boolean setParamNetworkLabelConfigFile;

      /// <summary>
      /// Latches after the first reported failure, whether from local validation or from
      /// sendRequest. While it is true, ProcessRecord skips all later pipeline records.
      /// </summary>
      private System.Boolean ErrorReported;

      /// <summary>
      /// Does nothing. All validation and sending happen per record in ProcessRecord, so nothing is
      /// prepared before the first record.
      /// </summary>
      protected override void BeginProcessing() {
      }

      /// <summary>
      /// Builds and sends one request per pipeline record. For each parameter it optionally runs a
      /// validation, then adds the value if its flag is set and clears the flag. Any failed
      /// validation writes an error record, sets ErrorReported and returns before the request is
      /// sent.
      /// </summary>
      protected override void ProcessRecord() {
         // Once an earlier record has failed, later records are ignored rather than sent with
         // partial or stale settings.
         if (ErrorReported) { return; }
         // A new bag is built for each record, so values added for one record never leak into the
         // next. Only values whose flag is set at this point are included.
         evteto.view.mfw.PropertyBag request = new evteto.view.mfw.PropertyBag();
         // The length check reads the stored field, not the flag, so an over-long value bound for
         // an earlier record still stops this record. For example, a 65-character id fails here,
         // and a 64-character id passes.
         if (paramPool_id != null && paramPool_id.Length > 64) {
            WriteError(new ErrorRecord(new System.Exception("Parameter 'Pool_id' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         // A value is added only when it was bound since the last record. Clearing the flag
         // afterwards means a parameter bound once is not resent with later records unless it is
         // bound again.
         if (setParamPool_id) {
            AddToBag(request, "Pool_id", paramPool_id);
            setParamPool_id = false;
         }
         // The Description limit is 1024 characters. Pool_id may already be in the bag at this
         // point, but the bag is dropped on return, so nothing is sent.
         if (paramDescription != null && paramDescription.Length > 1024) {
            WriteError(new ErrorRecord(new System.Exception("Parameter 'Description' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamDescription) {
            AddToBag(request, "Description", paramDescription);
            setParamDescription = false;
         }
         // The DisplayName limit is 256 characters, checked in the same stored-value way as
         // Pool_id and Description.
         if (paramDisplayName != null && paramDisplayName.Length > 256) {
            WriteError(new ErrorRecord(new System.Exception("Parameter 'DisplayName' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamDisplayName) {
            AddToBag(request, "DisplayName", paramDisplayName);
            setParamDisplayName = false;
         }
         // Boolean values are added as Booleans, not strings, and only when explicitly bound, so
         // an omitted switch is left out of the request instead of being sent as false.
         if (setParamDisabled) {
            AddToBag(request, "Disabled", paramDisabled);
            setParamDisabled = false;
         }
         if (setParamthreedRender) {
            AddToBag(request, "threedRender", paramthreedRender);
            setParamthreedRender = false;
         }
         if (setParamVc_id) {
            AddToBag(request, "Vc_id", paramVc_id);
            setParamVc_id = false;
         }
         if (setParamPersistence) {
            AddToBag(request, "Persistence", paramPersistence);
            setParamPersistence = false;
         }
         if (setParamVmFolderPath) {
            AddToBag(request, "VmFolderPath", paramVmFolderPath);
            setParamVmFolderPath = false;
         }
         if (setParamResourcePoolPath) {
            AddToBag(request, "ResourcePoolPath", paramResourcePoolPath);
            setParamResourcePoolPath = false;
         }
         if (setParamTemplatePath) {
            AddToBag(request, "TemplatePath", paramTemplatePath);
            setParamTemplatePath = false;
         }
         if (setParamDataStorePaths) {
            AddToBag(request, "DataStorePaths", paramDataStorePaths);
            setParamDataStorePaths = false;
         }
         if (setParamCustomizationSpecName) {
            AddToBag(request, "CustomizationSpecName", paramCustomizationSpecName);
            setParamCustomizationSpecName = false;
         }
         if (setParamMinimumCount) {
            AddToBag(request, "MinimumCount", paramMinimumCount);
            setParamMinimumCount = false;
         }
         // The count checks run after the add, and whether or not the parameter was bound for this
         // record, against whatever the bag holds under that key. The converted result is
         // discarded; the call only tests convertibility.
         try {
            // If the bag holds the string as given, "12" passes, "12a" throws FormatException, and
            // "3000000000" exceeds Int32.MaxValue (2147483647) and throws OverflowException.
            Convert.ToInt32(request.get("MinimumCount"));
         }
         catch (FormatException) {
            // The offending value is echoed in the message, and ErrorReported stops this and all
            // later records.
            WriteError(new ErrorRecord(new Exception("Parameter 'MinimumCount=" + request.get("MinimumCount") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         catch (OverflowException) {
            // Reached when the text is numeric but outside the Int32 range, for example
            // "-3000000000".
            WriteError(new ErrorRecord(new Exception("Parameter 'MinimumCount=" + request.get("MinimumCount") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamMaximumCount) {
            AddToBag(request, "MaximumCount", paramMaximumCount);
            setParamMaximumCount = false;
         }
         // MaximumCount gets the same Int32 check as MinimumCount. No comparison between the two
         // counts happens here.
         try {
            Convert.ToInt32(request.get("MaximumCount"));
         }
         catch (FormatException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'MaximumCount=" + request.get("MaximumCount") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         catch (OverflowException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'MaximumCount=" + request.get("MaximumCount") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamHeadroomCount) {
            AddToBag(request, "HeadroomCount", paramHeadroomCount);
            setParamHeadroomCount = false;
         }
         // HeadroomCount gets the same Int32 check. No range relation to the minimum or maximum
         // count is checked here.
         try {
            Convert.ToInt32(request.get("HeadroomCount"));
         }
         catch (FormatException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'HeadroomCount=" + request.get("HeadroomCount") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         catch (OverflowException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'HeadroomCount=" + request.get("HeadroomCount") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         // From here on the parameters are added without local checks. Their allowed values are
         // listed only in the help messages and are left to the receiving side.
         if (setParamDeletePolicy) {
            AddToBag(request, "DeletePolicy", paramDeletePolicy);
            setParamDeletePolicy = false;
         }
         if (setParamDnsSuffix) {
            AddToBag(request, "DnsSuffix", paramDnsSuffix);
            setParamDnsSuffix = false;
         }
         if (setParamNamePrefix) {
            AddToBag(request, "NamePrefix", paramNamePrefix);
            setParamNamePrefix = false;
         }
         if (setParamPowerPolicy) {
            AddToBag(request, "PowerPolicy", paramPowerPolicy);
            setParamPowerPolicy = false;
         }
         if (setParamIsProvisioningEnabled) {
            AddToBag(request, "IsProvisioningEnabled", paramIsProvisioningEnabled);
            setParamIsProvisioningEnabled = false;
         }
         if (setParamSuspendProvisioningOnError) {
            AddToBag(request, "SuspendProvisioningOnError", paramSuspendProvisioningOnError);
            setParamSuspendProvisioningOnError = false;
         }
         if (setParamStartClone) {
            AddToBag(request, "StartClone", paramStartClone);
            setParamStartClone = false;
         }
         if (setParamIsUserResetAllowed) {
            AddToBag(request, "IsUserResetAllowed", paramIsUserResetAllowed);
            setParamIsUserResetAllowed = false;
         }
         if (setParamAutoLogoffTime) {
            AddToBag(request, "AutoLogoffTime", paramAutoLogoffTime);
            setParamAutoLogoffTime = false;
         }
         if (setParamAllowMultipleSessions) {
            AddToBag(request, "AllowMultipleSessions", paramAllowMultipleSessions);
            setParamAllowMultipleSessions = false;
         }
         if (setParamFolderId) {
            AddToBag(request, "FolderId", paramFolderId);
            setParamFolderId = false;
         }
         if (setParamDefaultProtocol) {
            AddToBag(request, "DefaultProtocol", paramDefaultProtocol);
            setParamDefaultProtocol = false;
         }
         if (setParamAllowProtocolOverride) {
            AddToBag(request, "AllowProtocolOverride", paramAllowProtocolOverride);
            setParamAllowProtocolOverride = false;
         }
         if (setParamFlashQuality) {
            AddToBag(request, "FlashQuality", paramFlashQuality);
            setParamFlashQuality = false;
         }
         if (setParamFlashThrottling) {
            AddToBag(request, "FlashThrottling", paramFlashThrottling);
            setParamFlashThrottling = false;
         }
         if (setParamNetworkLabelConfigFile) {
            AddToBag(request, "NetworkLabelConfigFile", paramNetworkLabelConfigFile);
            setParamNetworkLabelConfigFile = false;
         }
         // Sends the completed bag under the operation name "AddAutomaticPool", with Response as
         // the result holder. The returned flag is stored as ErrorReported, so a reported failure
         // here also halts later records.
         ErrorReported = sendRequest("AddAutomaticPool", request, Response);
         // Errors and warnings from the response are written only when sendRequest did not report
         // a failure.
         if (ErrorReported) { return; }
         // Write batched errors, if any
         BatchErrorsAndWarnings(Response, "PowershellService::AddAutomaticPool");
       }
       /// <summary>
       /// One bag is created with the cmdlet instance and reused for every record's request, rather
       /// than being recreated per record like the request bag.
       /// </summary>
       PropertyBag Response=new evteto.view.mfw.PropertyBag();
   }
}
