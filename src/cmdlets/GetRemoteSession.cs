/*
 * Fetches all remote sessions from the service once per invocation, then for each pipeline record
 * writes only the sessions that match every filter given. BeginProcessing sends one request and
 * keeps the reply in Response. ProcessRecord walks the Session bag and runs eight wildcard filters
 * in a fixed order, dropping an entry at its first mismatch. The filters share skip-tracking
 * fields: ProcessRecord resets them, and later reads them to word the not-found error written when
 * nothing passes. Entries that pass are wrapped as RemoteSession objects and written to the
 * pipeline.
 */
using System;
using evteto.view.mfw;
using System.Management.Automation;

namespace evteto.view.powershell.cmdlets
{
   [Cmdlet(VerbsCommon.Get, "RemoteSession")]
   public class GetRemoteSession : ViewCmdlet {
      /// <summary>
      /// Holds the reply to the single request made in BeginProcessing. Each ProcessRecord call
      /// filters this same reply again, using the parameter values bound at that moment, and does
      /// not query the service again.
      /// </summary>
      private PropertyBag Response = new PropertyBag();

      private string[] paramUsername;

      /// <summary>
      /// Each filter parameter holds one or more wildcard patterns. Null turns the filter off, and
      /// an entry passes when any one pattern matches.
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
      HelpMessage="Filter based on the friendly name of the remote user.")]
      // Filter based on the friendly name of the remote user.
      public string[] Username {
         get { return paramUsername; }
         set { paramUsername = value; }
      }

      private string[] paramPool_id;

      [Parameter(ValueFromPipelineByPropertyName=true,
      HelpMessage="Filter based on the ID of the pool in which the session is open.")]
      // Filter based on the ID of the pool in which the session is open.
      public string[] Pool_id {
         get { return paramPool_id; }
         set { paramPool_id = value; }
      }

      private string[] paramSession_id;

      [Parameter(ValueFromPipelineByPropertyName=true,
      HelpMessage="Filter based on ID of the remote session.")]
      // Filter based on ID of the remote session.
      public string[] Session_id {
         get { return paramSession_id; }
         set { paramSession_id = value; }
      }

      private string[] paramDuration;

      /// <summary>
      /// The value compared is the text stored under Duration in each entry, matched as a wildcard
      /// pattern rather than as a numeric range. For example, '*hour*' matches any duration whose
      /// text contains hour.
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
      HelpMessage="Filter based on the duration of this session. Using the format: 'dd day(s) hh hour(s) mm minute(s) ss second(s)'. Zero values will be omitted.")]
      // Filter based on the duration of this session. Using the format: 'dd day(s) hh hour(s) mm minute(s) ss second(s)'. Zero values will be omitted.
      public string[] Duration {
         get { return paramDuration; }
         set { paramDuration = value; }
      }

      private string[] paramDnsName;

      [Parameter(ValueFromPipelineByPropertyName=true,
      HelpMessage="Filter based on the DNS name of the desktop on which the session is open.")]
      // Filter based on the DNS name of the desktop on which the session is open.
      public string[] DnsName {
         get { return paramDnsName; }
         set { paramDnsName = value; }
      }

      private string[] paramState;

      [Parameter(ValueFromPipelineByPropertyName=true,
      HelpMessage="Filter based on session state.")]
      // Filter based on session state.
      public string[] State {
         get { return paramState; }
         set { paramState = value; }
      }

      private string[] paramProtocol;

      [Parameter(ValueFromPipelineByPropertyName=true,
      HelpMessage="Filter based on session protocol.")]
      // Filter based on session protocol.
      public string[] Protocol {
         get { return paramProtocol; }
         set { paramProtocol = value; }
      }

      private string[] paramStartTime;

      [Parameter(ValueFromPipelineByPropertyName=true,
      HelpMessage="Filter based on the time the session was connected.")]
      // Filter based on the time the session was connected.
      public string[] StartTime {
         get { return paramStartTime; }
         set { paramStartTime = value; }
      }


      /// <summary>
      /// Set from sendRequest's result in BeginProcessing. When it is true, ProcessRecord returns
      /// at once, so no sessions and no not-found error are written.
      /// </summary>
      private bool ErrorReported = false;
      /// <summary>
      /// These fields track skipped entries for all eight filters. pipeFilterSkipped marks that
      /// some entry was dropped, pipeFilterSkippedName names the filter that dropped the first one,
      /// and pipeFilterSkippedMany marks that a different filter dropped a later one.
      /// </summary>
      private bool pipeFilterSkipped = false;
      private bool pipeFilterSkippedMany = false;
      private string pipeFilterSkippedName = null;
      /// <summary>
      /// Matching ignores case, so the pattern 'ADMIN*' matches 'admin01'.
      /// </summary>
      private WildcardOptions wc_options = WildcardOptions.IgnoreCase;
      /// <summary>
      /// Returns true when Username is unset or any of its patterns matches valCompare. Otherwise
      /// it records the miss in the shared skip fields and returns false. The other seven filters
      /// follow the same steps for their own parameter and name.
      /// </summary>
      private bool pipeFilter_Username(string valCompare) {
         if (paramUsername == null) {
            return true;
         }
         foreach (string val in paramUsername) {
            // A new pattern object is built for each pattern on each entry; nothing is kept
            // between calls.
            var wc = new WildcardPattern(val, wc_options);
            if (wc.IsMatch(valCompare)) {
               return true;
            }
         }
         // Example: entry one misses here, so the recorded name becomes Username. If entry two
         // then misses in State, the names differ and Many is set. Repeated misses in the same
         // filter leave Many false.
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Username";
         } else if (pipeFilterSkippedName != "Username") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }
      private bool pipeFilter_Pool_id(string valCompare) {
         if (paramPool_id == null) {
            return true;
         }
         foreach (string val in paramPool_id) {
            var wc = new WildcardPattern(val, wc_options);
            if (wc.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Pool_id";
         } else if (pipeFilterSkippedName != "Pool_id") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }
      private bool pipeFilter_Session_id(string valCompare) {
         if (paramSession_id == null) {
            return true;
         }
         foreach (string val in paramSession_id) {
            var wc = new WildcardPattern(val, wc_options);
            if (wc.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Session_id";
         } else if (pipeFilterSkippedName != "Session_id") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }
      private bool pipeFilter_Duration(string valCompare) {
         if (paramDuration == null) {
            return true;
         }
         foreach (string val in paramDuration) {
            var wc = new WildcardPattern(val, wc_options);
            if (wc.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Duration";
         } else if (pipeFilterSkippedName != "Duration") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }
      private bool pipeFilter_DnsName(string valCompare) {
         if (paramDnsName == null) {
            return true;
         }
         foreach (string val in paramDnsName) {
            var wc = new WildcardPattern(val, wc_options);
            if (wc.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "DnsName";
         } else if (pipeFilterSkippedName != "DnsName") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }
      private bool pipeFilter_State(string valCompare) {
         if (paramState == null) {
            return true;
         }
         foreach (string val in paramState) {
            var wc = new WildcardPattern(val, wc_options);
            if (wc.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "State";
         } else if (pipeFilterSkippedName != "State") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }
      private bool pipeFilter_Protocol(string valCompare) {
         if (paramProtocol == null) {
            return true;
         }
         foreach (string val in paramProtocol) {
            var wc = new WildcardPattern(val, wc_options);
            if (wc.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Protocol";
         } else if (pipeFilterSkippedName != "Protocol") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }
      private bool pipeFilter_StartTime(string valCompare) {
         if (paramStartTime == null) {
            return true;
         }
         foreach (string val in paramStartTime) {
            var wc = new WildcardPattern(val, wc_options);
            if (wc.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "StartTime";
         } else if (pipeFilterSkippedName != "StartTime") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }

      /// <summary>
      /// Sends an empty request bag, so all filtering happens locally in ProcessRecord.
      /// </summary>
      protected override void BeginProcessing() {
         PropertyBag Request = new PropertyBag();

         ErrorReported = sendRequest("GetRemoteSession", Request, Response);

         if (ErrorReported) {
            return;
         }
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }

         // Runs on every record, before filtering, against the same Response.
         BatchErrorsAndWarnings(Response, "PowershellService::GetRemoteSession");

         // Each position in this bag is either a nested bag with named fields or a plain
         // name/value pair.
         PropertyBag respBag = Response.getBag("Session");

         // Reset for each record so the error text below reflects only this pass.
         // pipeFilterSkippedName is read only when pipeFilterSkipped was set again in this pass,
         // and setting it always writes the name first.
         pipeFilterSkipped = false;
         pipeFilterSkippedMany = false;
         bool outputSent = false;
         for (int i = 0; i < respBag.size(); i++) {
            string filterCompare;
            // A bag entry is compared by its Username field. A plain entry has no fields, so its
            // name is compared instead, here and in every filter below.
            if (respBag.isBag(i)) {
               PropertyBag thisBag = respBag.getBag(i);
               filterCompare = thisBag.get("Username");
            } else {
               filterCompare = respBag.getName(i);
            }
            // continue drops the entry at its first failing filter. Later filters never see it, so
            // only that first filter is recorded in the skip fields.
            if (! pipeFilter_Username(filterCompare)){
               continue;
            }

            if (respBag.isBag(i)) {
               PropertyBag thisBag = respBag.getBag(i);
               filterCompare = thisBag.get("Pool_id");
            } else {
               filterCompare = respBag.getName(i);
            }
            if (! pipeFilter_Pool_id(filterCompare)){
               continue;
            }

            if (respBag.isBag(i)) {
               PropertyBag thisBag = respBag.getBag(i);
               filterCompare = thisBag.get("Session_id");
            } else {
               filterCompare = respBag.getName(i);
            }
            if (! pipeFilter_Session_id(filterCompare)){
               continue;
            }

            if (respBag.isBag(i)) {
               PropertyBag thisBag = respBag.getBag(i);
               filterCompare = thisBag.get("Duration");
            } else {
               filterCompare = respBag.getName(i);
            }
            if (! pipeFilter_Duration(filterCompare)){
               continue;
            }

            if (respBag.isBag(i)) {
               PropertyBag thisBag = respBag.getBag(i);
               filterCompare = thisBag.get("DnsName");
            } else {
               filterCompare = respBag.getName(i);
            }
            if (! pipeFilter_DnsName(filterCompare)){
               continue;
            }

            if (respBag.isBag(i)) {
               PropertyBag thisBag = respBag.getBag(i);
               filterCompare = thisBag.get("State");
            } else {
               filterCompare = respBag.getName(i);
            }
            if (! pipeFilter_State(filterCompare)){
               continue;
            }

            if (respBag.isBag(i)) {
               PropertyBag thisBag = respBag.getBag(i);
               filterCompare = thisBag.get("Protocol");
            } else {
               filterCompare = respBag.getName(i);
            }
            if (! pipeFilter_Protocol(filterCompare)){
               continue;
            }

            if (respBag.isBag(i)) {
               PropertyBag thisBag = respBag.getBag(i);
               filterCompare = thisBag.get("StartTime");
            } else {
               filterCompare = respBag.getName(i);
            }
            if (! pipeFilter_StartTime(filterCompare)){
               continue;
            }



            // Output starts as a RemoteSession. For a bag entry, the entry's name is added as a
            // session property and PopulateFromBag adds the rest. A plain entry becomes a single
            // property named after the entry.
            PSObject outObj = new PSObject(new RemoteSession());
            bool objectPopulated = true;
            if (respBag.isBag(i)) {
               outObj.Properties.Add(new PSNoteProperty("session",
                                         respBag.getName(i)));
               PropertyBag thisBag = respBag.getBag(i);
               objectPopulated = PopulateFromBag(outObj, thisBag);
            } else {
               outObj.Properties.Add(new PSNoteProperty(respBag.getName(i),
                                         respBag.get(i)));
            }
            // The object is written only if population succeeded. outputSent is still set below,
            // so any entry that passed the filters suppresses the not-found error even if nothing
            // was written.
            if (objectPopulated) {
               WriteObject(new PSObject(outObj));
            }
            outputSent = true;
         }

         // The message depends on what dropped entries. Several different filters give the general
         // text. One filter gives its name, e.g. 'No output object matching the State parameter'.
         // No drops at all, as with an empty Session bag, give 'No output object'.
         if (! outputSent) {
            string noObjMsg;
            if (pipeFilterSkippedMany) {
               noObjMsg = "No output object matching the parameters";
            } else if (pipeFilterSkipped) {
               noObjMsg = "No output object matching the " + pipeFilterSkippedName + " parameter";
            } else {
               noObjMsg = "No output object";
            }
            // Written as a non-terminating ObjectNotFound error, so later pipeline records are
            // still processed.
            WriteError(new ErrorRecord(new Exception(noObjMsg), "No object",
                                       ErrorCategory.ObjectNotFound, this));
         }



      }
   }
}
