/*
 * Asks the service to recompose linked clone VMs onto a chosen parent VM and snapshot. Each
 * pipeline record produces one request tagged with a per-invocation ID, and a closing request
 * follows at the end. Values bound for a record are sent once and then cleared. After the closing
 * request, the VmsToRecompose and VmsUnchanged values read from the reply are written as one
 * LinkedCloneRecompose object.
 */
using System;
using evteto.view.mfw;
using System.Management.Automation;

namespace evteto.view.powershell.cmdlets
{
   [Cmdlet(VerbsCommunications.Send, "LinkedCloneRecompose")]
   public class SendLinkedCloneRecompose : ViewCmdlet {
      private PropertyBag Response = new PropertyBag();

      private string paramMachine_id;
      private bool setParamMachine_id = false;

      [Parameter(
         ValueFromPipelineByPropertyName=true,
         HelpMessage="ID of linked clone VMs to be recomposed. Can be obtained from Get-DesktopVM. Multiple IDs can be piped to this cmdlet to refresh multiple VMs."
      )]
      public string Machine_id {
         get { return paramMachine_id; }
         set { paramMachine_id = value; setParamMachine_id = true; }
      }

      private string paramParentVmPath;
      private bool setParamParentVmPath = false;

      /// <summary>
      /// ParentVmPath and ParentSnapshotPath, unlike Machine_id and the options below, cannot come
      /// from pipeline properties. They are bound once from the command line and, once their set
      /// flags are cleared, are sent only with the first record's request.
      /// </summary>
      [Parameter(
         HelpMessage="Path to a virtual machine to be used as the parent VM."
      )]
      public string ParentVmPath {
         get { return paramParentVmPath; }
         set { paramParentVmPath = value; setParamParentVmPath = true; }
      }

      private string paramParentSnapshotPath;
      private bool setParamParentSnapshotPath = false;

      [Parameter(
         HelpMessage="Path to the snapshot that is to be used as the image. This snapshot must be on the parent VM."
      )]
      public string ParentSnapshotPath {
         get { return paramParentSnapshotPath; }
         set { paramParentSnapshotPath = value; setParamParentSnapshotPath = true; }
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
      /// Once a request reports an error, remaining records are skipped. EndProcessing still sends
      /// the closing request.
      /// </summary>
      private bool ErrorReported = false;


      private string cmdletId;

      protected override void BeginProcessing() {
         // Created before any record is processed and reused by every request, including the
         // closing one.
         cmdletId = Guid.NewGuid().ToString();
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }

         PropertyBag Request = new PropertyBag();

         // Each bound value is added and its flag cleared, so a later record that does not rebind
         // the value sends nothing for it.
         if (setParamMachine_id) {
            AddToBag(Request, "Machine_id", paramMachine_id);
            setParamMachine_id = false;
         }

         if (setParamParentVmPath) {
            AddToBag(Request, "ParentVmPath", paramParentVmPath);
            setParamParentVmPath = false;
         }

         if (setParamParentSnapshotPath) {
            AddToBag(Request, "ParentSnapshotPath", paramParentSnapshotPath);
            setParamParentSnapshotPath = false;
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

         // Added to every per-record request, even one with no parameters.
         Request.set("__CMDLET-ID__", cmdletId);


         ErrorReported = sendRequest("SendLinkedCloneRecompose", Request, Response);

         if (ErrorReported) {
            return;
         }

         BatchErrorsAndWarnings(Response, "PowershellService::SendLinkedCloneRecompose");
      }

      protected override void EndProcessing() {
         PropertyBag Request = new PropertyBag();

         Request.set("__CMDLET-ID__", cmdletId);
         // The closing request carries only the shared ID and the end flag.
         Request.set("__CMDLET-END__", "true");

         ErrorReported = sendRequest("SendLinkedCloneRecompose", Request, Response);

         if (ErrorReported) {
            return;
         }

         // Built only when the closing request succeeds. Both properties are read from Response as
         // it stands after that request, and exactly one object is written per invocation.
         PSObject returnObj = PSObject.AsPSObject(new LinkedCloneRecompose());
         returnObj.Properties.Add(new PSNoteProperty("VmsToRecompose", Response.get("VmsToRecompose")));
         returnObj.Properties.Add(new PSNoteProperty("VmsUnchanged", Response.get("VmsUnchanged")));
         WriteObject(returnObj);

      }

   }
}
