/*
 * Asks the service to rebalance linked clone VMs, sending one request per pipeline record and a
 * closing request when the pipeline ends. BeginProcessing creates an ID for the invocation.
 * ProcessRecord sends that ID with the parameters bound for the record, and EndProcessing sends it
 * again with an end marker. Nothing is written to the pipeline.
 */
using System;
using evteto.view.mfw;
using System.Management.Automation;

namespace evteto.view.powershell.cmdlets
{
   [Cmdlet(VerbsCommunications.Send, "LinkedCloneRebalance")]
   public class SendLinkedCloneRebalance : ViewCmdlet {
      private PropertyBag Response = new PropertyBag();

      private string paramMachine_id;
      /// <summary>
      /// Each set flag records that its parameter was bound since the last request, so only bound
      /// values are sent, and ProcessRecord clears the flag after use. A value bound once, as from
      /// the command line, therefore goes only with the first request unless pipeline input binds
      /// it again.
      /// </summary>
      private bool setParamMachine_id = false;

      [Parameter(
         ValueFromPipelineByPropertyName=true,
         HelpMessage="ID of linked clone VMs to be rebalanced. Can be obtained from Get-DesktopVM. Multiple IDs can be piped to this cmdlet to refresh multiple VMs."
      )]
      public string Machine_id {
         get { return paramMachine_id; }
         set { paramMachine_id = value; setParamMachine_id = true; }
      }

      private DateTime paramSchedule;
      private bool setParamSchedule = false;

      [Parameter(
         ValueFromPipelineByPropertyName=true,
         HelpMessage="Time and date to perform this operation."
      )]
      public DateTime Schedule {
         get { return paramSchedule; }
         set { paramSchedule = value; setParamSchedule = true; }
      }

      private bool paramForceLogoff;
      private bool setParamForceLogoff = false;

      [Parameter(
         ValueFromPipelineByPropertyName=true,
         HelpMessage="Whether user sessions should be logged off before performing this operation."
      )]
      public bool ForceLogoff {
         get { return paramForceLogoff; }
         set { paramForceLogoff = value; setParamForceLogoff = true; }
      }

      private bool paramStopOnError;
      private bool setParamStopOnError = false;

      [Parameter(
         ValueFromPipelineByPropertyName=true,
         HelpMessage="Whether this operation should stop when an error occurs."
      )]
      public bool StopOnError {
         get { return paramStopOnError; }
         set { paramStopOnError = value; setParamStopOnError = true; }
      }


      /// <summary>
      /// Once a request reports an error, later records send nothing. EndProcessing does not check
      /// this flag and still sends the closing request.
      /// </summary>
      private bool ErrorReported = false;


      private string cmdletId;

      protected override void BeginProcessing() {
         // A fresh ID for each invocation, shared by every request it sends.
         cmdletId = Guid.NewGuid().ToString();
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }

         PropertyBag Request = new PropertyBag();

         if (setParamMachine_id) {
            AddToBag(Request, "Machine_id", paramMachine_id);
            setParamMachine_id = false;
         }

         if (setParamSchedule) {
            AddToBag(Request, "Schedule", paramSchedule);
            setParamSchedule = false;
         }

         if (setParamForceLogoff) {
            AddToBag(Request, "ForceLogoff", paramForceLogoff);
            setParamForceLogoff = false;
         }

         if (setParamStopOnError) {
            AddToBag(Request, "StopOnError", paramStopOnError);
            setParamStopOnError = false;
         }

         // Added to every per-record request, whichever parameters were included above.
         Request.set("__CMDLET-ID__", cmdletId);


         ErrorReported = sendRequest("SendLinkedCloneRebalance", Request, Response);

         if (ErrorReported) {
            return;
         }

         BatchErrorsAndWarnings(Response, "PowershellService::SendLinkedCloneRebalance");
      }

      protected override void EndProcessing() {
         PropertyBag Request = new PropertyBag();

         Request.set("__CMDLET-ID__", cmdletId);
         // The closing request carries no parameters, only the shared ID and the end flag.
         Request.set("__CMDLET-END__", "true");

         ErrorReported = sendRequest("SendLinkedCloneRebalance", Request, Response);

         if (ErrorReported) {
            return;
         }

      }

   }
}
