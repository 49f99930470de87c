/*
 * Sends one UpdateUserOwnership request per pipeline record with the bound Machine_id and Sid.
 * There is no run ID, no length check and no closing request, and BeginProcessing does nothing.
 */
using System.Linq;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
[Cmdlet(VerbsData.Update, "UserOwnership")]
public class UpdateUserOwnership : ViewCmdlet {
   ////////////////////////////////////////
    // UpdateUserOwnership parameters
    ////////////////////////////////////////
    [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="ID of a desktop that is currently part of a pool. Can be obtained from Get-DesktopVM.")]
    public string Machine_id {
        get { return this.paramMachine_id; }
        set { this.paramMachine_id = value; this.setParamMachine_id = true; }
    }
    private string paramMachine_id;
    private bool setParamMachine_id;

    [Parameter(HelpMessage="SID of user to be assigned to the specified desktop. Can be obtained from Get-User.")]
    public string Sid {
        get { return this.paramSid; }
        set { this.paramSid = value; this.setParamSid = true; }
    }
    private string paramSid;
    private bool setParamSid;
   

    private bool ErrorReported = false;

    private PropertyBag Response = new PropertyBag();

    #region boiler-plate functions
 
    protected override void BeginProcessing() {
    }

    protected override void ProcessRecord() {
        if (ErrorReported) {
            return;
        }

        PropertyBag arguments = new PropertyBag();

        // Machine_id is pipeline-bound and its flag is cleared, so it is sent only on records that
        // rebind it.
        if (this.setParamMachine_id) {
            AddToBag(arguments, "Machine_id", paramMachine_id);
            this.setParamMachine_id = false;
        }
        // The flag for Sid is not cleared here, so once bound, Sid is added to the request of
        // every later record in the run.
        if (this.setParamSid) {
            AddToBag(arguments, "Sid", paramSid);
        }

        // A true result counts as failure and makes all later records return at once.
        ErrorReported = sendRequest("UpdateUserOwnership", arguments, Response);
        if (ErrorReported) {
            return;
        }

        BatchErrorsAndWarnings(Response, "PowershellService::UpdateUserOwnership");
    }
    #endregion boiler-plate functions
}

}
