/*
 * Sends one RemoveUserOwnership request per pipeline record, carrying the Machine_id bound for
 * that record. There is no run ID, no closing request from EndProcessing and no length check, and
 * BeginProcessing does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
[Cmdlet(VerbsCommon.Remove, "UserOwnership")]
public class RemoveUserOwnership : ViewCmdlet {
   ////////////////////////////////////////
    // RemoveUserOwnership parameters
    ////////////////////////////////////////
    [Parameter(Position=0, ValueFromPipelineByPropertyName=true, HelpMessage="ID of a desktop that is currently part of a pool. Can be obtained from Get-DesktopVM.")]
    public string Machine_id {
        get { return this.paramMachine_id; }
        set { this.paramMachine_id = value; this.setParamMachine_id = true; }
    }
    private string paramMachine_id;
    private bool setParamMachine_id;
   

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

        // The flag is cleared after use, so a record that binds no new Machine_id sends an empty
        // bag.
        if (this.setParamMachine_id) {
            AddToBag(arguments, "Machine_id", paramMachine_id);
            this.setParamMachine_id = false;
        }

        // A true result marks failure and makes every later record return at once.
        ErrorReported = sendRequest("RemoveUserOwnership", arguments, Response);
        if (ErrorReported) {
            return;
        }

        BatchErrorsAndWarnings(Response, "PowershellService::RemoveUserOwnership");
    }
    #endregion boiler-plate functions
}

}
