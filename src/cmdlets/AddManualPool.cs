/*
 * Builds a pool-creation request from the command's parameters and hands it to a service under the
 * operation name "AddManualPool", instead of doing the work itself. Each parameter setter stores
 * the value and raises a matching flag. ProcessRecord checks three string lengths, copies only the
 * flagged values into a new PropertyBag, tags the bag with a per-run identifier made in
 * BeginProcessing, and sends it. EndProcessing then sends a message holding only that identifier
 * and an end marker. The ErrorReported flag and the Response bag are shared by all of these calls
 * within one run.
 */
namespace evteto.view.powershell.cmdlets
{
   using System;
   using System.Management.Automation;
   using evteto.view.mfw;


   /// <summary>
   /// The attribute registers the command as Add-ManualPool. PowerShell calls BeginProcessing once,
   /// then ProcessRecord once per piped input object (or once when nothing is piped), then
   /// EndProcessing.
   /// </summary>
   [Cmdlet(VerbsCommon.Add, "ManualPool")]
   public class AddManualPool : ViewCmdlet
   {
      /// <summary>
      /// Each parameter pairs a param field with a setParam flag that only its setter turns on. The
      /// flag lets ProcessRecord send just the parameters the caller supplied. For the bool
      /// parameters it is the only way to tell an explicit false apart from the unset default.
      /// </summary>
      private string paramPool_id;
      private bool setParamPool_id;
      private string paramDescription;
      private bool setParamDescription;
      private string paramDisplayName;
      private bool setParamDisplayName;
      /// <summary>
      /// Disabled and the other bool parameters are plain bool rather than SwitchParameter, so
      /// PowerShell requires a value with them, for example -Disabled $true.
      /// </summary>
      private bool paramDisabled;
      private bool setParamDisabled;
      private string paramPowerPolicy;
      private bool setParamPowerPolicy;
      private string paramVc_id;
      private bool setParamVc_id;
      private string paramVc_name;
      private bool setParamVc_name;
      private string paramthreedRender;
      private bool setParamthreedRender;
      private string paramId;
      private bool setParamId;
      private string paramVm_id_list;
      private bool setParamVm_id_list;
      private bool paramIsUserResetAllowed;
      private bool setParamIsUserResetAllowed;
      private string paramAutoLogoffTime;
      private bool setParamAutoLogoffTime;
      private bool paramAllowMultipleSessions;
      private bool setParamAllowMultipleSessions;
      private string paramPersistence;
      private bool setParamPersistence;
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

      /// <summary>
      /// Becomes true when a length check fails or when sendRequest returns true. After that, every
      /// later ProcessRecord call in the same run returns at once. EndProcessing does not read it
      /// before sending and assigns it again.
      /// </summary>
      private bool ErrorReported = false;
      /// <summary>
      /// GUID string set in BeginProcessing. Every bag sent during one run carries it as
      /// __CMDLET-ID__, so the per-record requests and the closing end message share one value.
      /// </summary>
      private string cmdletId;
      [Parameter(HelpMessage = "Unique name used to identify this pool.")]
      public string Pool_id
      {
         get { return paramPool_id; }
         // Any assignment raises the flag, including null or an empty string, so an explicitly
         // given null is still forwarded under its key.
         set { paramPool_id = value; setParamPool_id = true; }
      }

      [Parameter(HelpMessage = "Long description for pool. This description is only shown on the Summary tab for a pool within View Administrator.")]
      public string Description
      {
         get { return paramDescription; }
         set { paramDescription = value; setParamDescription = true; }
      }

      [Parameter(HelpMessage = "The display name that users see when they connect to View Client. If the display name is left blank, the value of pool_id is used.")]
      public string DisplayName
      {
         get { return paramDisplayName; }
         set { paramDisplayName = value; setParamDisplayName = true; }
      }

      [Parameter(HelpMessage = "If disabled, users cannot launch sessions in this pool. Existing sessions are unaffected by any change in this value.")]
      public bool Disabled
      {
         get { return paramDisabled; }
         set { paramDisabled = value; setParamDisabled = true; }
      }

      [Parameter(HelpMessage = "Remote desktop power policy. Can be set to 'AlwaysOn', 'Suspend', 'PowerOff', or 'RemainOn'.")]
      public string PowerPolicy
      {
         get { return paramPowerPolicy; }
         set { paramPowerPolicy = value; setParamPowerPolicy = true; }
      }

      /// <summary>
      /// This parameter and the next four take values from same-named properties of piped objects,
      /// so their setters run again for each input object and their flags are raised anew per
      /// record. The code here does not check whether both Vc_id and Vc_name are given; if both are
      /// set, both are forwarded.
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "ID of the vCenter server which manages the VMs for this pool. Can be obtained from Get-ViewVC.")]
      public string Vc_id
      {
         get { return paramVc_id; }
         set { paramVc_id = value; setParamVc_id = true; }
      }

      [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Host name of vCenter server which manages the VMs for this pool. Can be used in place of vc_id.")]
      public string Vc_name
      {
         get { return paramVc_name; }
         set { paramVc_name = value; setParamVc_name = true; }
      }

      [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "3d render options, can be set to values 'vgpu', 'usevc', 'software', 'hardware', 'auto', and 'disabled'.")]
      public string threedRender
      {
         get { return paramthreedRender; }
         set { paramthreedRender = value; setParamthreedRender = true; }
      }

      /// <summary>
      /// One machine arrives per input object. Piping three objects with an Id property therefore
      /// produces three requests, all with the same cmdletId.
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "ID of machine to be added to this pool. vCenter machine ID for a managed machine hosted on the specified vCenter server, in the format 'VirtualMachine-vm-xxx' where 'xxx' is a number. Multiple values for this parameter can be piped to this cmdlet. One or more virtual machines must be specified via vm_id or vm_id_list")]
      public string Id
      {
         get { return paramId; }
         set { paramId = value; setParamId = true; }
      }

      /// <summary>
      /// The semicolon-separated string is forwarded as a single value; it is not split or checked
      /// here.
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Multiple vCenter machine IDs (in the same format as the 'id' parameter), separated by semicolons (for example: VirtualMachine-vm-1;VirtualMachine-vm-2;VirtualMachine-vm-3).")]
      public string Vm_id_list
      {
         get { return paramVm_id_list; }
         set { paramVm_id_list = value; setParamVm_id_list = true; }
      }

      [Parameter(HelpMessage = "Whether users should be allowed to reset their desktops.")]
      public bool IsUserResetAllowed
      {
         get { return paramIsUserResetAllowed; }
         set { paramIsUserResetAllowed = value; setParamIsUserResetAllowed = true; }
      }

      /// <summary>
      /// Kept as a string so that 'Never', 'Immediately' and a minute count fit one parameter; its
      /// content is not validated in this command.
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

      [Parameter(HelpMessage = "User assignment mode. Can be 'Persistent' or 'NonPersistent'. In Persistent (dedicated) pools, users receive the same desktops every time they log into the pool. In NonPersistent (floating) pools, users receive desktops picked randomly from the pool each time they log in.")]
      public string Persistence
      {
         get { return paramPersistence; }
         set { paramPersistence = value; setParamPersistence = true; }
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

      /// <summary>
      /// Standard Cmdlet method.  Assigns 
      /// a unique identifier to this cmdlet.  
      /// Each time the cmdlet is run,
      /// a new ID is generated.
      /// </summary>
      protected override void BeginProcessing()
      {
         this.cmdletId = System.Guid.NewGuid().ToString();
      }


      /// <summary>
      /// Standard Cmdlet method.  We're outsourcing 
      /// the actual work for this Cmdlet
      /// to the service, hence, we're simply passing the
      /// parameters off to it for it to use
      /// when creating the corresponding MFW operation.
      /// </summary>
      ///
      protected override void ProcessRecord()
      {
         if (this.ErrorReported)
         {   //if we reported an error during the current invokation of the
             //cmdlet, then return so that we dont keep repeatedly reporting errors
            return;
         }

         // A fresh bag per record, so each request holds only the values flagged since the
         // previous record was sent.
         PropertyBag _bag = new PropertyBag();

         // Check length restrictions
         if (this.paramPool_id != null && this.paramPool_id.Length > 64)
         {
            // The check reads the stored value whether or not it was set for this record. Null is
            // skipped, a 64-character id passes, and a 65-character one ends here. WriteError is
            // non-terminating, so the run continues, but no request is sent for this record and
            // ErrorReported makes later records return early.
            this.WriteError(new ErrorRecord(new Exception("Parameter 'Pool_id' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            this.ErrorReported = true;
            return;
         }
         if (setParamPool_id)
         {
            AddToBag(_bag, "Pool_id", this.paramPool_id);
            // Clearing the flag means the value is sent again only after its setter runs again.
            // Because Pool_id is not pipeline-bound, a value given once on the command line goes
            // only into the first record's bag.
            setParamPool_id = false;
         }
         // Check length restrictions
         if (this.paramDescription != null && this.paramDescription.Length > 1024)
         {
            // Description allows at most 1024 characters. A failure here discards the bag even
            // though Pool_id may already have been copied into it and its flag cleared.
            this.WriteError(new ErrorRecord(new Exception("Parameter 'Description' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            this.ErrorReported = true;
            return;
         }
         if (setParamDescription)
         {
            AddToBag(_bag, "Description", this.paramDescription);
            setParamDescription = false;
         }
         // Check length restrictions
         if (this.paramDisplayName != null && this.paramDisplayName.Length > 256)
         {
            // DisplayName allows at most 256 characters, for example 257 fails. This is the last
            // length check; the remaining parameters are copied without any check.
            this.WriteError(new ErrorRecord(new Exception("Parameter 'DisplayName' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            this.ErrorReported = true;
            return;
         }
         if (setParamDisplayName)
         {
            AddToBag(_bag, "DisplayName", this.paramDisplayName);
            setParamDisplayName = false;
         }
         if (setParamDisabled)
         {
            // The bool is passed to AddToBag as a bool, not as text. The flag, not the value,
            // decides whether a false is included.
            AddToBag(_bag, "Disabled", this.paramDisabled);
            setParamDisabled = false;
         }
         if (setParamPowerPolicy)
         {
            AddToBag(_bag, "PowerPolicy", this.paramPowerPolicy);
            setParamPowerPolicy = false;
         }
         if (setParamVc_id)
         {
            AddToBag(_bag, "Vc_id", this.paramVc_id);
            setParamVc_id = false;
         }
         if (setParamVc_name)
         {
            AddToBag(_bag, "Vc_name", this.paramVc_name);
            setParamVc_name = false;
         }
         if (setParamthreedRender)
         {
            AddToBag(_bag, "threedRender", this.paramthreedRender);
            setParamthreedRender = false;
         }
         if (setParamId)
         {
            AddToBag(_bag, "Id", this.paramId);
            setParamId = false;
         }
         if (setParamVm_id_list)
         {
            AddToBag(_bag, "Vm_id_list", this.paramVm_id_list);
            setParamVm_id_list = false;
         }
         if (setParamIsUserResetAllowed)
         {
            AddToBag(_bag, "IsUserResetAllowed", this.paramIsUserResetAllowed);
            setParamIsUserResetAllowed = false;
         }
         if (setParamAutoLogoffTime)
         {
            AddToBag(_bag, "AutoLogoffTime", this.paramAutoLogoffTime);
            setParamAutoLogoffTime = false;
         }
         if (setParamAllowMultipleSessions)
         {
            AddToBag(_bag, "AllowMultipleSessions", this.paramAllowMultipleSessions);
            setParamAllowMultipleSessions = false;
         }
         if (setParamPersistence)
         {
            AddToBag(_bag, "Persistence", this.paramPersistence);
            setParamPersistence = false;
         }
         if (setParamFolderId)
         {
            AddToBag(_bag, "FolderId", this.paramFolderId);
            setParamFolderId = false;
         }
         if (setParamDefaultProtocol)
         {
            AddToBag(_bag, "DefaultProtocol", this.paramDefaultProtocol);
            setParamDefaultProtocol = false;
         }
         if (setParamAllowProtocolOverride)
         {
            AddToBag(_bag, "AllowProtocolOverride", this.paramAllowProtocolOverride);
            setParamAllowProtocolOverride = false;
         }
         if (setParamFlashQuality)
         {
            AddToBag(_bag, "FlashQuality", this.paramFlashQuality);
            setParamFlashQuality = false;
         }
         if (setParamFlashThrottling)
         {
            AddToBag(_bag, "FlashThrottling", this.paramFlashThrottling);
            setParamFlashThrottling = false;
         }

         // Added after all parameters, so the identifier is in every bag, including one where no
         // parameter flag was raised.
         _bag.set("__CMDLET-ID__", this.cmdletId);
         // sendRequest receives the operation name, the bag and the shared Response. Its bool
         // result is stored in ErrorReported, so a true result skips BatchErrorsAndWarnings for
         // this record and stops all remaining records.
         this.ErrorReported = this.sendRequest("AddManualPool", _bag, Response);
         if (this.ErrorReported)
            return;

         // Reached only when the send returned false. Response is passed along with a label made
         // of the service and operation names.
         BatchErrorsAndWarnings(Response, "PowershellService::AddManualPool");
      }

      /// <summary>
      /// Standard Cmdlet method. Sends a message to 
      /// the MFW to let it know that we are
      /// finished processing the current Cmdlet.
      /// </summary>
      ///
      protected override void EndProcessing()
      {
         // The end message carries no parameters, only this run's identifier and the end marker.
         // It is sent even if ErrorReported is already true, because this method does not read the
         // flag before building the bag.
         PropertyBag _bag = new PropertyBag();
         _bag.set("__CMDLET-ID__", this.cmdletId);
         _bag.set("__CMDLET-END__", "true");
         // Uses the same operation name and shared Response as the per-record requests, so the end
         // marker matches them by both name and cmdletId.
         this.ErrorReported = this.sendRequest("AddManualPool", _bag, Response);
         if (this.ErrorReported)
            return;
      }

      // PropertyBag used to contain the command's return value
      //
      private PropertyBag Response = new PropertyBag();

      /// <summary>
      /// Cmdlet constructor.
      /// </summary>	
      ///
      public AddManualPool()
      {}
   }
}
