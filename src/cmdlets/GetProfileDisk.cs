/*
 * Fetches persistent disk records once per pipeline and writes each one that passes six wildcard
 * filters as a PSObject built on an empty ProfileDisk instance. BeginProcessing sends one
 * GetProfileDisk request into the Response bag. ProcessRecord takes its Profiledisk sub-bag and,
 * for every entry, checks Name, Username, VmName, LastPool, DataStore and Status in that order.
 * Each check is nested inside the previous one, so the first rejecting filter ends that entry's
 * evaluation. The filter methods and ProcessRecord share the skip-tracking fields, which choose
 * the wording of the ObjectNotFound error written when no entry matched.
 */
using System;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   [Cmdlet(VerbsCommon.Get, "ProfileDisk")]
   public class GetProfileDisk: ViewCmdlet
   {
      /// <summary>
      /// Filter based on the disk name.

      ///
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
                 HelpMessage="Filter based on the disk name."
         )]
      public string[] Name {
        get { return paramName; }
        set { paramName = value; }
      }
      /// <summary>
      /// Filter based on friendly name of user who owns this persistent disk.

      ///
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
                 HelpMessage="Filter based on friendly name of user who owns this persistent disk."
         )]
      public string[] Username {
        get { return paramUsername; }
        set { paramUsername = value; }
      }
      /// <summary>
      /// Filter based on the name of the VM using this persistent disk.

      ///
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
                 HelpMessage="Filter based on the name of the VM using this persistent disk."
         )]
      public string[] VmName {
        get { return paramVmName; }
        set { paramVmName = value; }
      }
      /// <summary>
      /// Filter based on the desktop pool for this persistent disk.

      ///
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
                 HelpMessage="Filter based on the desktop pool for this persistent disk."
         )]
      public string[] LastPool {
        get { return paramLastPool; }
        set { paramLastPool = value; }
      }
      /// <summary>
      /// Filter based on the datastore on which a persistent disk is stored.

      ///
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
                 HelpMessage="Filter based on the datastore on which a persistent disk is stored."
         )]
      public string[] DataStore {
        get { return paramDataStore; }
        set { paramDataStore = value; }
      }
      /// <summary>
      /// Filter based on persistent disk status.

      ///
      /// </summary>
      [Parameter(ValueFromPipelineByPropertyName=true,
                 HelpMessage="Filter based on persistent disk status."
         )]
      public string[] Status {
        get { return paramStatus; }
        set { paramStatus = value; }
      }

      /// <summary>
      /// Passes everything when Name was not bound. Otherwise an entry passes if any pattern
      /// matches ignoring case, e.g. "desk*" matches "DESK-01". A bound but empty array has no
      /// pattern to match, so every entry is rejected.
      /// </summary>
      private bool pipeFilter_Name(string valCompare)
      {
         if (paramName == null) {
            return true;
         }
         foreach (string matchExp in paramName) {
            WildcardPattern pattern = new WildcardPattern(matchExp, wc_options);
            if (pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         // The first rejection in a ProcessRecord call names this filter. A later rejection by a
         // different filter sets the many flag, while repeats by the same filter change nothing.
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Name";
         }
         else if (pipeFilterSkippedName != "Name") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }

      /// <summary>
      /// Same rule as pipeFilter_Name, applied to the Username value of each entry. It is only
      /// called for entries that already passed Name.
      /// </summary>
      private bool pipeFilter_Username(string valCompare)
      {
         if (paramUsername == null) {
            return true;
         }
         foreach (string matchExp in paramUsername) {
            WildcardPattern pattern = new WildcardPattern(matchExp, wc_options);
            if (pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Username";
         }
         else if (pipeFilterSkippedName != "Username") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }

      /// <summary>
      /// Only reached for entries that passed Name and Username, so it records a skip only when it
      /// is the first filter to fail.
      /// </summary>
      private bool pipeFilter_VmName(string valCompare)
      {
         if (paramVmName == null) {
            return true;
         }
         foreach (string matchExp in paramVmName) {
            WildcardPattern pattern = new WildcardPattern(matchExp, wc_options);
            if (pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "VmName";
         }
         else if (pipeFilterSkippedName != "VmName") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }

      /// <summary>
      /// Matches the LastPool value. Its skip bookkeeping feeds the same error message as the other
      /// five filters.
      /// </summary>
      private bool pipeFilter_LastPool(string valCompare)
      {
         if (paramLastPool == null) {
            return true;
         }
         foreach (string matchExp in paramLastPool) {
            WildcardPattern pattern = new WildcardPattern(matchExp, wc_options);
            if (pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "LastPool";
         }
         else if (pipeFilterSkippedName != "LastPool") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }

      /// <summary>
      /// Matches DataStore. Like the others, it returns true outright when the parameter is null,
      /// so an unbound filter never rejects.
      /// </summary>
      private bool pipeFilter_DataStore(string valCompare)
      {
         if (paramDataStore == null) {
            return true;
         }
         foreach (string matchExp in paramDataStore) {
            WildcardPattern pattern = new WildcardPattern(matchExp, wc_options);
            if (pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "DataStore";
         }
         else if (pipeFilterSkippedName != "DataStore") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }

      /// <summary>
      /// Last filter in the chain. An entry reaching it has passed all five earlier filters, and
      /// passing it leads straight to output.
      /// </summary>
      private bool pipeFilter_Status(string valCompare)
      {
         if (paramStatus == null) {
            return true;
         }
         foreach (string matchExp in paramStatus) {
            WildcardPattern pattern = new WildcardPattern(matchExp, wc_options);
            if (pattern.IsMatch(valCompare)) {
               return true;
            }
         }
         if (!pipeFilterSkipped) {
            pipeFilterSkipped = true;
            pipeFilterSkippedName = "Status";
         }
         else if (pipeFilterSkippedName != "Status") {
            pipeFilterSkippedMany = true;
         }
         return false;
      }

      /// <summary>
      /// Runs once per pipeline, so the disk list is requested one time and reused by every
      /// ProcessRecord call. The empty request bag carries no filter, which leaves all filtering to
      /// the local methods.
      /// </summary>
      protected override void BeginProcessing() {
         PropertyBag request = new PropertyBag();
         ErrorReported = sendRequest(
              "GetProfileDisk",
              request,
              Response);
      }


      protected override void ProcessRecord() {
         // A true result from sendRequest stops all output, including the not-found error below.
         if (ErrorReported) return;
         BatchErrorsAndWarnings(Response, "PowershellService::GetProfileDisk");
         // Disk entries sit under the Profiledisk key of the response rather than at its top
         // level.
         PropertyBag root = Response.getBag("Profiledisk");
         // Reset on every call because pipeline input bound by property name can change the
         // filters between records.
         pipeFilterSkipped = false;
         pipeFilterSkippedMany = false;

         bool objectReported = false;
         for (int i = 0; i < root.size(); i++) {
            string valCompare = null;

            // Bag entries are compared on the named field. A plain value entry is compared on its
            // name, so that same name is tested against all six filters.
            if (root.isBag(i)) {
               PropertyBag root_child = root.getBag(i);
               valCompare = root_child.get("Name");
            }
            else {
               valCompare = root.getName(i);
            }
            if (pipeFilter_Name(valCompare)) {


            if (root.isBag(i)) {
               PropertyBag root_child = root.getBag(i);
               valCompare = root_child.get("Username");
            }
            else {
               valCompare = root.getName(i);
            }
            if (pipeFilter_Username(valCompare)) {


            if (root.isBag(i)) {
               PropertyBag root_child = root.getBag(i);
               valCompare = root_child.get("VmName");
            }
            else {
               valCompare = root.getName(i);
            }
            if (pipeFilter_VmName(valCompare)) {


            if (root.isBag(i)) {
               PropertyBag root_child = root.getBag(i);
               valCompare = root_child.get("LastPool");
            }
            else {
               valCompare = root.getName(i);
            }
            if (pipeFilter_LastPool(valCompare)) {


            if (root.isBag(i)) {
               PropertyBag root_child = root.getBag(i);
               valCompare = root_child.get("DataStore");
            }
            else {
               valCompare = root.getName(i);
            }
            if (pipeFilter_DataStore(valCompare)) {


            if (root.isBag(i)) {
               PropertyBag root_child = root.getBag(i);
               valCompare = root_child.get("Status");
            }
            else {
               valCompare = root.getName(i);
            }
            if (pipeFilter_Status(valCompare)) {



               // Built on an empty ProfileDisk so the output object carries that type. Bag entries
               // get a disk property holding the entry's name plus whatever PopulateFromBag adds.
               // Plain entries become a single property named after the entry.
               PSObject outputObj = new PSObject(new ProfileDisk());
               bool continueProcessing = true;
               if (root.isBag(i)) {
                  outputObj.Properties.Add(new PSNoteProperty("disk", root.getName(i)));
                  PropertyBag root_child = root.getBag(i);
                  continueProcessing = PopulateFromBag(outputObj, root_child);
               }
               else {
                  outputObj.Properties.Add(new PSNoteProperty(root.getName(i), root.get(i)));
               }
               // A false return from PopulateFromBag suppresses this object, yet objectReported is
               // still set below, so the not-found error is not raised for it.
               if (continueProcessing) {
                  WriteObject(new PSObject(outputObj));
               }
               objectReported = true;

            }

            }

            }

            }

            }

            }

         }
         if (!objectReported) {
            string msg;
            // Example: disk A fails Username and disk B fails Status. The second rejection comes
            // from a different filter, so the generic wording is used. Had only Status rejected,
            // the message would read "No output object matching the Status parameter".
            if (pipeFilterSkippedMany) {
               msg = "No output object matching the parameters";
            }
            else if (pipeFilterSkipped) {
               msg = "No output object matching the " + pipeFilterSkippedName + " parameter";
            }
            else {
               msg = "No output object";
            }
            // Written as a non-terminating error, so later piped records are still processed.
            WriteError(new ErrorRecord(new Exception(msg), "No object", ErrorCategory.ObjectNotFound, this));
         }
      }

      private PropertyBag Response = new PropertyBag();
      private WildcardOptions wc_options = WildcardOptions.IgnoreCase;
      bool ErrorReported;
      bool pipeFilterSkipped;
      bool pipeFilterSkippedMany;
      string pipeFilterSkippedName;

      /// <summary>
      /// Hold the bound filter arrays. Null means the parameter was not given, and that filter then
      /// accepts every entry.
      /// </summary>
      private string[] paramName;
      private string[] paramUsername;
      private string[] paramVmName;
      private string[] paramLastPool;
      private string[] paramDataStore;
      private string[] paramStatus;
   }
}
