/*
 * Sends the arguments of Add-ManualUnmanagedPool to a remote service as named PropertyBag entries:
 * one request per pipeline record, then one closing request. Each parameter setter stores the
 * value and also raises a flag saying it was bound. ProcessRecord checks three string lengths and
 * copies only flagged values into a fresh bag, clearing each flag as it goes. It then tags the bag
 * with a GUID made in BeginProcessing and sends it. EndProcessing sends a bag holding only that
 * GUID and an end marker, and ErrorReported, shared by all stages, stops later records after the
 * first failure.
 */
using System;
using System.Linq;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
/// <summary>
/// No parameter is marked Mandatory or given a Position, so PowerShell treats every argument as
/// named and optional; the help text's demand for Pm_id or Pm_id_list is not checked in this class.
/// </summary>
[Cmdlet(VerbsCommon.Add, "ManualUnmanagedPool")]
public class AddManualUnmanagedPool : ViewCmdlet {
   ////////////////////////////////////////
    // AddManualUnmanagedPool parameters
    ////////////////////////////////////////
    [Parameter(HelpMessage="Unique name used to identify this pool.")]
    public string Pool_id {
        get { return this.paramPool_id; }
        // Raising the flag together with the value is what lets ProcessRecord tell "not given"
        // from "given as null or empty"; every property below keeps the same value-plus-flag pair.
        set { this.paramPool_id = value; this.setParamPool_id = true; }
    }
    private string paramPool_id;
    /// <summary>
    /// Cleared once the value is copied into a request, so a single binding is forwarded by at most
    /// one ProcessRecord call.
    /// </summary>
    private bool setParamPool_id;

    [Parameter(HelpMessage="Long description for pool. This description is only shown on the Summary tab for a pool within View Administrator.")]
    public string Description {
        get { return this.paramDescription; }
        set { this.paramDescription = value; this.setParamDescription = true; }
    }
    private string paramDescription;
    private bool setParamDescription;

    [Parameter(HelpMessage="The display name that users see when they connect to View Client. If the display name is left blank, the value of pool_id is used.")]
    public string DisplayName {
        get { return this.paramDisplayName; }
        set { this.paramDisplayName = value; this.setParamDisplayName = true; }
    }
    private string paramDisplayName;
    private bool setParamDisplayName;

    [Parameter(HelpMessage="If disabled, users cannot launch sessions in this pool. Existing sessions are unaffected by any change in this value.")]
    public bool Disabled {
        get { return this.paramDisabled; }
        // For bools the flag carries the meaning: -Disabled:$false leaves paramDisabled at its
        // default of false, but setParamDisabled becomes true, so "Disabled" = false is still
        // sent.
        set { this.paramDisabled = value; this.setParamDisabled = true; }
    }
    private bool paramDisabled;
    private bool setParamDisabled;

    [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="ID of an unmanaged machine to be added to this pool. Can be obtained from Get-DesktopPhysicalMachine. Multiple values for this parameter can be piped to this cmdlet. One or more physical machines must be specified via pm_id or pm_id_list.")]
    public string Pm_id {
        get { return this.paramPm_id; }
        // The only pipeline-bound parameter, so it is rebound and reflagged for each piped object;
        // piping three machine objects gives three ProcessRecord calls, each sending its own
        // Pm_id.
        set { this.paramPm_id = value; this.setParamPm_id = true; }
    }
    private string paramPm_id;
    private bool setParamPm_id;

    [Parameter(HelpMessage="Multiple unmanaged machine IDs (in the same format as the 'pm_id' parameter), separated by semicolons.")]
    public string Pm_id_list {
        get { return this.paramPm_id_list; }
        set { this.paramPm_id_list = value; this.setParamPm_id_list = true; }
    }
    private string paramPm_id_list;
    private bool setParamPm_id_list;

    [Parameter(HelpMessage="Whether users should be allowed to reset their desktops.")]
    public bool IsUserResetAllowed {
        get { return this.paramIsUserResetAllowed; }
        set { this.paramIsUserResetAllowed = value; this.setParamIsUserResetAllowed = true; }
    }
    private bool paramIsUserResetAllowed;
    private bool setParamIsUserResetAllowed;

    [Parameter(HelpMessage="Time after a desktop session has disconnected before that session is automatically logged off. Can be 'Never', 'Immediately', or an integer number of minutes.")]
    public string AutoLogoffTime {
        get { return this.paramAutoLogoffTime; }
        set { this.paramAutoLogoffTime = value; this.setParamAutoLogoffTime = true; }
    }
    private string paramAutoLogoffTime;
    private bool setParamAutoLogoffTime;

    [Parameter(HelpMessage="Allow multiple sessions per user. NonPersistent (floating) pools only.")]
    public bool AllowMultipleSessions {
        get { return this.paramAllowMultipleSessions; }
        set { this.paramAllowMultipleSessions = value; this.setParamAllowMultipleSessions = true; }
    }
    private bool paramAllowMultipleSessions;
    private bool setParamAllowMultipleSessions;

    [Parameter(HelpMessage="User assignment mode. Can be 'Persistent' or 'NonPersistent'. In Persistent (dedicated) pools, users receive the same desktops every time they log into the pool. In NonPersistent (floating) pools, users receive desktops picked randomly from the pool each time they log in.")]
    public string Persistence {
        get { return this.paramPersistence; }
        // Like AutoLogoffTime, DefaultProtocol, FlashQuality and FlashThrottling, this string is
        // sent unchanged; the allowed words listed in the help text are not checked here.
        set { this.paramPersistence = value; this.setParamPersistence = true; }
    }
    private string paramPersistence;
    private bool setParamPersistence;

    [Parameter(HelpMessage="View folder for this pool. View folders can organize the pools in your organization. They can also be used for delegated administration.")]
    public string FolderId {
        get { return this.paramFolderId; }
        set { this.paramFolderId = value; this.setParamFolderId = true; }
    }
    private string paramFolderId;
    private bool setParamFolderId;

    [Parameter(HelpMessage="The default display protocol for this pool. Can be 'RDP', 'PCOIP' or 'BLAST'.")]
    public string DefaultProtocol {
        get { return this.paramDefaultProtocol; }
        set { this.paramDefaultProtocol = value; this.setParamDefaultProtocol = true; }
    }
    private string paramDefaultProtocol;
    private bool setParamDefaultProtocol;

    [Parameter(HelpMessage="Whether to allow users to choose the protocol for their desktop sessions.")]
    public bool AllowProtocolOverride {
        get { return this.paramAllowProtocolOverride; }
        set { this.paramAllowProtocolOverride = value; this.setParamAllowProtocolOverride = true; }
    }
    private bool paramAllowProtocolOverride;
    private bool setParamAllowProtocolOverride;

    [Parameter(HelpMessage="Adobe Flash quality. This setting determines the image quality for rendering flash movies. Can be 'NO_CONTROL', 'LOW', 'MEDIUM', or 'HIGH'. Lower quality results in less bandwidth usage.")]
    public string FlashQuality {
        get { return this.paramFlashQuality; }
        set { this.paramFlashQuality = value; this.setParamFlashQuality = true; }
    }
    private string paramFlashQuality;
    private bool setParamFlashQuality;

    [Parameter(HelpMessage="Adobe Flash throttling. This setting affects the frame rate of the flash movie. If enabled, the number of frames per second is reduced based on the aggressiveness level. Can be 'DISABLED', 'CONSERVATIVE', 'MODERATE', or 'AGGRESSIVE'. More aggressive throttling results in less bandwidth usage.")]
    public string FlashThrottling {
        get { return this.paramFlashThrottling; }
        set { this.paramFlashThrottling = value; this.setParamFlashThrottling = true; }
    }
    private string paramFlashThrottling;
    private bool setParamFlashThrottling;
   

    /// <summary>
    /// Set by a failed length check or taken from sendRequest's result; while true, ProcessRecord
    /// returns at once.
    /// </summary>
    private bool ErrorReported = false;
    /// <summary>
    /// GUID string made in BeginProcessing and attached to every request of this run, the closing
    /// one included.
    /// </summary>
    private string cmdletId;

    private PropertyBag Response = new PropertyBag();

    #region boiler-plate functions
 
    protected override void BeginProcessing() {
        // Made once per run, before any record, so all requests of one invocation carry the same
        // ID.
        cmdletId = Guid.NewGuid().ToString();
    }

    protected override void ProcessRecord() {
        // After the first failure every later record is skipped; if the second of five piped
        // records fails, records three to five send nothing.
        if (ErrorReported) {
            return;
        }

        // Local to this record and dropped on any early return, so a failed check sends nothing
        // for it.
        PropertyBag arguments = new PropertyBag();


        // The check reads the stored value, not the flag, so it repeats on every record; null
        // passes, a 64-character ID is accepted and 65 characters fail.
        if (paramPool_id != null && paramPool_id.Length > 64) {           
            WriteError(new ErrorRecord(new Exception("Parameter 'Pool_id' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
        }
        // Copying and then clearing the flag means options bound on the command line go out only
        // with the first record's request; later records carry just what the pipeline rebinds,
        // such as Pm_id.
        if (this.setParamPool_id) {
            AddToBag(arguments, "Pool_id", paramPool_id);
            this.setParamPool_id = false;
        }
        // Limit of 1024 characters; failing here comes after Pool_id was copied and its flag
        // cleared, but the bag holding it is dropped unsent.
        if (paramDescription != null && paramDescription.Length > 1024) {           
            WriteError(new ErrorRecord(new Exception("Parameter 'Description' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
        }
        if (this.setParamDescription) {
            AddToBag(arguments, "Description", paramDescription);
            this.setParamDescription = false;
        }
        if (paramDisplayName != null && paramDisplayName.Length > 256) {           
            WriteError(new ErrorRecord(new Exception("Parameter 'DisplayName' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
        }
        if (this.setParamDisplayName) {
            AddToBag(arguments, "DisplayName", paramDisplayName);
            this.setParamDisplayName = false;
        }
        if (this.setParamDisabled) {
            AddToBag(arguments, "Disabled", paramDisabled);
            this.setParamDisabled = false;
        }
        if (this.setParamPm_id) {
            AddToBag(arguments, "Pm_id", paramPm_id);
            this.setParamPm_id = false;
        }
        if (this.setParamPm_id_list) {
            AddToBag(arguments, "Pm_id_list", paramPm_id_list);
            this.setParamPm_id_list = false;
        }
        if (this.setParamIsUserResetAllowed) {
            AddToBag(arguments, "IsUserResetAllowed", paramIsUserResetAllowed);
            this.setParamIsUserResetAllowed = false;
        }
        if (this.setParamAutoLogoffTime) {
            AddToBag(arguments, "AutoLogoffTime", paramAutoLogoffTime);
            this.setParamAutoLogoffTime = false;
        }
        if (this.setParamAllowMultipleSessions) {
            AddToBag(arguments, "AllowMultipleSessions", paramAllowMultipleSessions);
            this.setParamAllowMultipleSessions = false;
        }
        if (this.setParamPersistence) {
            AddToBag(arguments, "Persistence", paramPersistence);
            this.setParamPersistence = false;
        }
        if (this.setParamFolderId) {
            AddToBag(arguments, "FolderId", paramFolderId);
            this.setParamFolderId = false;
        }
        if (this.setParamDefaultProtocol) {
            AddToBag(arguments, "DefaultProtocol", paramDefaultProtocol);
            this.setParamDefaultProtocol = false;
        }
        if (this.setParamAllowProtocolOverride) {
            AddToBag(arguments, "AllowProtocolOverride", paramAllowProtocolOverride);
            this.setParamAllowProtocolOverride = false;
        }
        if (this.setParamFlashQuality) {
            AddToBag(arguments, "FlashQuality", paramFlashQuality);
            this.setParamFlashQuality = false;
        }
        if (this.setParamFlashThrottling) {
            AddToBag(arguments, "FlashThrottling", paramFlashThrottling);
            this.setParamFlashThrottling = false;
        }

        // Added outside any flag test, so every per-record request carries the run's ID even when
        // no parameter was flagged.
        arguments.set("__CMDLET-ID__", cmdletId);

        // A true result from sendRequest is kept as the failure flag: it skips
        // BatchErrorsAndWarnings for this record and blocks all later ones.
        ErrorReported = sendRequest("AddManualUnmanagedPool", arguments, Response);
        if (ErrorReported) {
            return;
        }

        // Hands the filled response to BatchErrorsAndWarnings together with the service-qualified
        // operation name.
        BatchErrorsAndWarnings(Response, "PowershellService::AddManualUnmanagedPool");
    }
    
    /// <summary>
    /// Runs once after the last record and has no ErrorReported test of its own, so the closing
    /// request goes out even after an earlier failure.
    /// </summary>
    protected override void EndProcessing() {
        PropertyBag arguments = new PropertyBag();
        arguments.set("__CMDLET-ID__", cmdletId);
        // The closing request carries no pool settings, only the run's ID and this end marker.
        arguments.set("__CMDLET-END__", "true");

        ErrorReported = sendRequest("AddManualUnmanagedPool", arguments, Response);
        if (ErrorReported) {
            return;
        }
    }
    #endregion boiler-plate functions
}

}
