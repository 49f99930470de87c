/*
 * Fetches the list of health monitors once per pipeline and writes each entry that passes the
 * Monitor and Monitor_id wildcard filters as a PSObject built on an empty Monitor instance.
 * BeginProcessing sends a single GetMonitor request into the Response bag and stores the result of
 * sendRequest in ErrorReported, which makes ProcessRecord return at once when true. ProcessRecord
 * walks that bag, applies the two filters in order, and writes an ObjectNotFound error when
 * nothing was reported. The skip-tracking fields are shared between the filter methods and
 * ProcessRecord, which resets them on each call.
 */
using System;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   [Cmdlet(VerbsCommon.Get, "Monitor")]
   public class GetMonitor: ViewCmdlet
   {
      /// <summary>
      /// Filter based on name of a health monitor.

      ///
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
                 HelpMessage="Filter based on name of a health monitor."
         )]
      public string[] Monitor {
        get { return paramMonitor; }
        set { paramMonitor = value; }
      }
      /// <summary>
      /// Filter based on the ID of a health monitor.

      ///
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
                 HelpMessage="Filter based on the ID of a health monitor."
         )]
      public string[] Monitor_id {
        get { return paramMonitor_id; }
        set { paramMonitor_id = value; }
      }

      /// <summary>
      /// Returns true when no Monitor filter was bound, or when any pattern matches
      /// case-insensitively. A bound but empty array has no pattern, so it rejects every entry. On
      /// rejection it records itself as the skipping filter, or sets the many flag if a different
      /// filter already rejected an entry in this call.
      /// </summary>
      private bool pipeFilter_Monitor(string valCompare)
      {
         if (paramMonitor == null) {
            return true;
         }
         foreach (string matchExp in paramMonitor) {
            WildcardPattern pattern = new WildcardPattern(matchExp, wc_options);
            if (pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Monitor";
         }
         else if (pipeFilterSkippedName != "Monitor") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }

      private bool pipeFilter_Monitor_id(string valCompare)
      {
         if (paramMonitor_id == null) {
            return true;
         }
         foreach (string matchExp in paramMonitor_id) {
            WildcardPattern pattern = new WildcardPattern(matchExp, wc_options);
            if (pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Monitor_id";
         }
         else if (pipeFilterSkippedName != "Monitor_id") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }

      /// <summary>
      /// Runs once before any pipeline input, so the request is sent one time even when
      /// ProcessRecord runs for many piped records. The request bag is empty, which leaves all
      /// filtering to the local methods.
      /// </summary>
      protected override void BeginProcessing() {
         PropertyBag request = new PropertyBag();
         ErrorReported = sendRequest(
              "GetMonitor",
              request,
              Response);
      }


      protected override void ProcessRecord() {
         if (ErrorReported) return;
         BatchErrorsAndWarnings(Response, "PowershellService::GetMonitor");
         PropertyBag root = Response;
         // Reset on each record because piped input can rebind the filter parameters. The skipped
         // name needs no reset, since the first skip overwrites it.
         pipeFilterSkipped = false;
         pipeFilterSkippedMany = false;

         bool objectReported = false;
         for (int i = 0; i < root.size(); i++) {
            string valCompare = null;

            // Bag entries are matched on their Monitor value. Plain entries are matched on their
            // own name, which is also what the Monitor_id filter sees for them.
            if (root.isBag(i)) {
               PropertyBag root_child = root.getBag(i);
               valCompare = root_child.get("Monitor");
            }
            else {
               valCompare = root.getName(i);
            }
            if (pipeFilter_Monitor(valCompare)) {


            if (root.isBag(i)) {
               PropertyBag root_child = root.getBag(i);
               valCompare = root_child.get("Monitor_id");
            }
            else {
               valCompare = root.getName(i);
            }
            if (pipeFilter_Monitor_id(valCompare)) {



               PSObject outputObj = new PSObject(new Monitor());
               bool continueProcessing = true;
               if (root.isBag(i)) {
                  outputObj.Properties.Add(new PSNoteProperty("fullName", root.getName(i)));
                  PropertyBag root_child = root.getBag(i);
                  continueProcessing = PopulateFromBag(outputObj, root_child);
               }
               else {
                  outputObj.Properties.Add(new PSNoteProperty(root.getName(i), root.get(i)));
               }
               if (continueProcessing) {
                  WriteObject(new PSObject(outputObj));
               }
               // Set even when PopulateFromBag returned false and nothing was written, so such an
               // entry still suppresses the not-found error.
               objectReported = true;

            }

            }

         }
         if (!objectReported) {
            string msg;
            // Example: entry A fails Monitor, and entry B passes Monitor but fails Monitor_id. The
            // names differ, so the generic message is chosen; if only Monitor ever rejected, the
            // message names Monitor.
            if (pipeFilterSkippedMany) {
               msg = "No output object matching the parameters";
            }
            else if (pipeFilterSkipped) {
               msg = "No output object matching the " + pipeFilterSkippedName + " parameter";
            }
            else {
               msg = "No output object";
            }
            WriteError(new ErrorRecord(new Exception(msg), "No object", ErrorCategory.ObjectNotFound, this));
         }
      }

      private PropertyBag Response = new PropertyBag();
      private WildcardOptions wc_options = WildcardOptions.IgnoreCase;
      bool ErrorReported;
      bool pipeFilterSkipped;
      bool pipeFilterSkippedMany;
      string pipeFilterSkippedName;

      private string[] paramMonitor;
      private string[] paramMonitor_id;
   }
}
