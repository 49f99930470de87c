/*
 * Fetches one named event report from the service and writes one PowerShell object per entry of
 * the reply's Report-Result section. BeginProcessing sends the request once and keeps the reply in
 * Response. ProcessRecord turns that shared reply into EventReport objects. ErrorReported links
 * the two steps: a failed send or an empty result makes later ProcessRecord calls return at once.
 */
using System;
using System.Management.Automation;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   [Cmdlet(VerbsCommon.Get, "EventReport")]
    public class GetEventReport : ViewCmdlet {
      /// <summary>
      /// The setter also raises setParamViewName, which is how BeginProcessing tells a parameter
      /// the user supplied from one that was left out.
      /// </summary>
      [Parameter(HelpMessage="Name of the report to be output. Can be obtained from Get-EventReportList.")]
      public string ViewName { 
         get { return paramViewName; } 
         set { paramViewName = value; setParamViewName = true; }
      }
      private string paramViewName;
      private bool setParamViewName = false;
      

      [Parameter(HelpMessage="Start date for this report (the date/time of the earliest Event that can be listed).")]
      public DateTime StartDate { 
         get { return paramStartDate; } 
         set { paramStartDate = value; setParamStartDate = true; }
      }
      private DateTime paramStartDate;
      private bool setParamStartDate = false;
      

      [Parameter(HelpMessage="End date for this report (the date/time of the latest Event that can be listed).")]
      public DateTime EndDate { 
         get { return paramEndDate; } 
         set { paramEndDate = value; setParamEndDate = true; }
      }
      private DateTime paramEndDate;
      private bool setParamEndDate = false;
      

      private bool ErrorReported = false;

      private PropertyBag Response = new PropertyBag();
      
      protected override void BeginProcessing() {
         PropertyBag request = new PropertyBag();
      
         // Only bound parameters go into the request, so an omitted StartDate is left out instead
         // of being sent as DateTime.MinValue. Each flag is cleared once its value has been added.
         if (setParamViewName ) {
            AddToBag(request, "ViewName", paramViewName);
            setParamViewName = false;
         }
         if (setParamStartDate ) {
            AddToBag(request, "StartDate", paramStartDate);
            setParamStartDate = false;
         }
         if (setParamEndDate ) {
            AddToBag(request, "EndDate", paramEndDate);
            setParamEndDate = false;
         }
         ErrorReported = sendRequest("GetEventReport", request, Response);
         if (ErrorReported) {
            return;
         }
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }
         //traverse request and response
         BatchErrorsAndWarnings(Response, "PowershellService::GetEventReport");
      
         // A nested bag becomes a 'report-result' property holding the entry's name, plus whatever
         // PopulateFromBag adds. A plain value becomes one property named after its entry.
         PropertyBag response1 = Response.getBag("Report-Result");
      
         bool anyObjects_output = false;
         for (int i1 = 0; i1 < response1.size(); i1++) {
            PSObject output1 = new PSObject(new EventReport());
         
            bool generateOutput1 = true;
            if (response1.isBag(i1)) {
               output1.Properties.Add(new PSNoteProperty("report-result", response1.getName(i1))); // for name of bag

               PropertyBag currentBag1 = response1.getBag(i1);
               generateOutput1 = PopulateFromBag(output1, currentBag1);
            } else {//value type is neither list nor bag
               output1.Properties.Add(new PSNoteProperty(response1.getName(i1), response1.get(i1)));
            }
          
            // PopulateFromBag's result can stop this object from being written, but
            // anyObjects_output is still set, so such an entry does not lead to the error below.
            if (generateOutput1) {
               //for each EventReport
               WriteObject(new PSObject(output1));
            }
            anyObjects_output = true;
         }  // for i1
         // Only a section with zero entries writes this ObjectNotFound error. ErrorReported then
         // makes later calls skip both the loop and a repeated error.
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
