/*
 * Asks the service to reset virtual machines, one request per pipeline record. Each request
 * identifies the machine by Machine_id, Id, or both, as bound for that record. Nothing is written
 * to the pipeline, and there is no invocation ID or closing request.
 */
using evteto.view.mfw;
using System.Management.Automation;

namespace evteto.view.powershell.cmdlets
{
   [Cmdlet(VerbsCommunications.Send, "VMReset")]
   public class SendVMReset : ViewCmdlet {
      private PropertyBag Response = new PropertyBag();

      private string paramMachine_id;
      private bool setParamMachine_id = false;

      [Parameter(
         ValueFromPipelineByPropertyName=true,
         HelpMessage="ID of VM to be reset. Can be obtained from Get-DesktopVM. One of machine_id or id must be provided."
      )]
      public string Machine_id {
         get { return paramMachine_id; }
         set { paramMachine_id = value; setParamMachine_id = true; }
      }

      private string paramId;
      private bool setParamId = false;

      [Parameter(
         ValueFromPipelineByPropertyName=true,
         HelpMessage="vCenter ID of Virtual Machine to be reset. Deprecated and use disabled."
      )]
      public string Id {
         get { return paramId; }
         set { paramId = value; setParamId = true; }
      }


      /// <summary>
      /// Once a request reports an error, the remaining records are skipped.
      /// </summary>
      private bool ErrorReported = false;

      protected override void BeginProcessing() {
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }
         PropertyBag Request = new PropertyBag();

         // Either, both or neither ID may be added. Each flag is cleared once used, and the
         // request is sent in every case.
         if (setParamMachine_id) {
            AddToBag(Request, "Machine_id", paramMachine_id);
            setParamMachine_id = false;
         }

         if (setParamId) {
            AddToBag(Request, "Id", paramId);
            setParamId = false;
         }

         // Only a successful request leads on to BatchErrorsAndWarnings below.
         ErrorReported = sendRequest("SendVMReset", Request, Response);

         if (ErrorReported) {
            return;
         }

         BatchErrorsAndWarnings(Response, "PowershellService::SendVMReset");
      }
   }
}
