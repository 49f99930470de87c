/*
 * Lists the event reports the service offers, one EventReportList object per entry of the reply's
 * Report section. The parameterless request is sent once in BeginProcessing, and ProcessRecord
 * converts the stored Response. ErrorReported stops ProcessRecord when the send failed or nothing
 * was found.
 */
using System;
using System.Management.Automation;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   [Cmdlet(VerbsCommon.Get, "EventReportList")]
    public class GetEventReportList : ViewCmdlet {
      

      private bool ErrorReported = false;

      private PropertyBag Response = new PropertyBag();
      
      protected override void BeginProcessing() {
         PropertyBag request = new PropertyBag();
 
         // A true return from sendRequest means the send failed, and ProcessRecord then writes
         // nothing.
         ErrorReported = sendRequest("GetEventReportList", request, Response);
         if (ErrorReported) {
            return;
         }
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }
         //traverse request and response
         BatchErrorsAndWarnings(Response, "PowershellService::GetEventReportList");
      
         PropertyBag response1 = Response.getBag("Report");
      
         bool anyObjects_output = false;
         for (int i1 = 0; i1 < response1.size(); i1++) {
            PSObject output1 = new PSObject(new EventReportList());
         
            bool generateOutput1 = true;
            if (response1.isBag(i1)) {
               // The entry's name appears as 'report-name', the value that Get-EventReport's
               // ViewName help text says can be obtained here.
               output1.Properties.Add(new PSNoteProperty("report-name", response1.getName(i1))); // for name of bag

               PropertyBag currentBag1 = response1.getBag(i1);
               generateOutput1 = PopulateFromBag(output1, currentBag1);
            } else {//value type is neither list nor bag
               output1.Properties.Add(new PSNoteProperty(response1.getName(i1), response1.get(i1)));
            }
          
            if (generateOutput1) {
               //for each EventReportList
               WriteObject(new PSObject(output1));
            }
            // This is set even when PopulateFromBag stops the object from being written, so only
            // an empty Report section leads to the error below.
            anyObjects_output = true;
         }  // for i1
         if (!anyObjects_output) {
            WriteError(new ErrorRecord(new Exception("No output object"),
                                  "No object",
                                  ErrorCategory.ObjectNotFound,
                                  this));
            ErrorReported = true;
         }
      }
   }
}
