/*
 * Connects PowerShell cmdlets to a message service named PowershellService: each cmdlet builds a
 * PropertyBag request, sends it through sendRequest, and turns the PropertyBag reply into pipeline
 * objects, errors and warnings. ViewCmdlet holds the shared steps: sending with one retry after a
 * channel failure, reporting embedded "__NTError" and "__Warn" entries, converting parameter
 * values into bag entries and copying reply entries onto PSObjects. The Get cmdlets fetch their
 * list once in BeginProcessing and filter it for each pipeline record with wildcard patterns. The
 * Remove cmdlets send one request per record; RemovePool also tags its requests with a
 * per-invocation identifier and sends a closing request.
 */
namespace evteto.view.powershell.cmdlets
{
    using System;
    using System.Management.Automation;
    using System.Collections.Generic;
    using System.Security;
    using mfw = evteto.view.mfw.mfw;
    using sysmsg = evteto.view.mfw.sysmsg;
    using PropertyBag = evteto.view.mfw.PropertyBag;

    /// <summary>
    /// Base for the cmdlets below. It keeps no state of its own, so every helper works only on the
    /// bags and values passed in. All output goes through WriteError, WriteWarning and WriteObject
    /// of the derived cmdlet instance.
    /// </summary>
    public abstract class ViewCmdlet : Cmdlet
    {
        /// <summary>
        /// Reports each top-level "__NTError" entry of the reply as a non-terminating error tagged
        /// with serviceOp, and each "__Warn" entry as a warning, in bag order; entries inside
        /// nested bags are not searched. Afterwards every such entry is removed. ProcessRecord
        /// calls this for each pipeline record on the same bag, so nothing is reported twice, and
        /// the reply then holds only data entries.
        /// </summary>
        public void BatchErrorsAndWarnings (PropertyBag Response, string serviceOp)
        {
            // A null reply has nothing to report and nothing to remove.
            if (Response == null) {
                return;
            }

            for (int i = 0; i < Response.size (); i++) {
                if (Response.isBag (i)) {
                    continue;
                }

                if (Response.getName (i).Equals ("__NTError")) {
                    WriteError (new ErrorRecord (new Exception (Response.get (i)),
                                                 serviceOp + " Batch Error.", ErrorCategory.InvalidOperation, this));
                } else if (Response.getName (i).Equals ("__Warn")) {
                    WriteWarning (Response.get (i));
                }
            }
            // Removal comes after the loop, so the indexes used while iterating stay valid.
            Response.removeAll ("__NTError");
            Response.removeAll ("__Warn");
        }

        /// <summary>
        /// Sends Params to PowershellService under the operation name hint and fills Response. It
        /// returns true when it has already written an error and false on success; callers store
        /// this in ErrorReported and stop on true. Trace: the first pass decrements retryConnect to
        /// 0. A channel error while retryChannel is still 1 closes the channel, resets retryConnect
        /// to 1 and loops for a second connect and send. A second channel error finds retryChannel
        /// at 0 and falls into the generic failure branch. So at most two sends happen, and an OK
        /// result ends the loop because retryConnect is then 0.
        /// </summary>
        public bool sendRequest (string hint, PropertyBag Params, PropertyBag Response)
        {
            // Each counter allows one extra attempt: the post-decrement in each test lets the
            // value 1 pass once and makes 0 fail.
            int retryConnect = 1;
            int retryChannel = 1;
            while (retryConnect-- > 0) {
                if (!mfw.connectDefault ()) {
                    sysmsg.debug ("connectDefault FAILED");
                    WriteError (new ErrorRecord (new Exception ("View Server connect FAILED"), "Node Manager not running", ErrorCategory.NotInstalled, this));
                    // True here means an error was written, not success; the caller must not read
                    // Response.
                    return (true);
                }

                // The same Response bag is reused by the caller across calls, so it is cleared
                // before each send to keep entries from an earlier call or a failed attempt out of
                // this reply.
                Response.clear ();
                mfw.MsgSendResult rc = mfw.SendMsg ("PowershellService", hint, Params, ref Response);
                if (rc == mfw.MsgSendResult.ErrCHANNEL && retryChannel-- > 0) {
                    sysmsg.debug ("Got channel shutdown, retry");
                    // The channel is closed so that the retry pass goes through connectDefault
                    // again before sending.
                    mfw.closeChannel ();
                    Response.clear ();
                    // Re-arms the outer loop for exactly one more pass; retryChannel is already 0,
                    // so this branch cannot be taken twice.
                    retryConnect = 1;
                    continue;
                } else if (rc != mfw.MsgSendResult.OK) {
                    // Reached for every result other than OK except a first channel error,
                    // including a second channel error on the retry pass.
                    WriteError (new ErrorRecord (new Exception ("PowershellService::" + hint + " FAILED, error=" +
                                Response.getErrorText ()), "PowershellService::" + hint + " FAILED", ErrorCategory.InvalidResult,
                                this));
                    return (true);
                }
            }

            return (false);
        }

        /// <summary>
        /// A null value adds nothing, so an unset optional string leaves no key in the request.
        /// </summary>
        public void AddToBag (PropertyBag bag, string name, string value)
        {
            if (value == null) {
                return;
            }

            bag.add (name, value);
        }

        public void AddToBag (PropertyBag bag, string name, int value)
        {
            bag.addInt (name, value);
        }

        public void AddToBag (PropertyBag bag, string name, bool value)
        {
            bag.addBool (name, value);
        }

        /// <summary>
        /// Flattens a PSObject into a nested bag under name. Each property becomes a string entry
        /// holding its ToString text; a property whose value is null yields a null string and is
        /// dropped by the string overload. Nested objects are not recursed into; they appear only
        /// as their ToString text. A null object adds nothing.
        /// </summary>
        public void AddToBag (PropertyBag bag, string name, PSObject value)
        {
            if (value == null) {
                return;
            }

            PropertyBag valueBag = new PropertyBag ();
            foreach (PSPropertyInfo prop in value.Properties) {
                AddToBag (valueBag, prop.Name, prop.Value?.ToString ());
            }

            bag.addBag (name, valueBag);
        }

        /// <summary>
        /// Stores a credential as a nested bag with "Username" and "Password" entries, the password
        /// converted to an ordinary string. A null credential adds no entry.
        /// </summary>
        public void AddToBag (PropertyBag bag, string name, PSCredential cred)
        {
            if (cred == null) {
                return;
            }

            PropertyBag valueBag = new PropertyBag ();
            valueBag.add ("Username", cred.UserName);
            valueBag.add ("Password", ConvertToUnsecureString (cred.Password));
            bag.addBag (name, valueBag);
        }

        /// <summary>
        /// Writes the date as four-digit year, month and day, a hyphen, then 24-hour hour, minute
        /// and second, each part zero-padded. The value is formatted as given, with no conversion
        /// to or from UTC.
        /// </summary>
        public void AddToBag (PropertyBag bag, string name, DateTime date)
        {
            bag.add(name, date.ToString("yyyy-MM-dd-HH:mm:ss"));
        }

        /// <summary>
        /// Copies the SecureString's characters into an unmanaged Unicode buffer and builds a
        /// managed string from that buffer. A null argument throws ArgumentNullException before any
        /// buffer is allocated.
        /// </summary>
        public static string ConvertToUnsecureString (SecureString securePassword)
        {
            if (securePassword == null) {
                throw new ArgumentNullException ("securePassword");
            }

            IntPtr unmanagedString = IntPtr.Zero;
            try {
                unmanagedString = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode (securePassword);
                return System.Runtime.InteropServices.Marshal.PtrToStringUni (unmanagedString);
            } finally {
                // Runs even when building the managed string throws, zeroing the buffer's contents
                // before freeing it.
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode (unmanagedString);
            }
        }

        /// <summary>
        /// Copies each top-level non-bag entry of bag onto wrappedObject as a note property with
        /// the entry's name and string value; nested bags are skipped. At the first "__NTError"
        /// entry it writes an error and returns false, leaving any properties already added on the
        /// object; the callers then do not write the object. It returns true when no error entry is
        /// met, including for an empty bag. It is declared virtual, so a derived cmdlet may
        /// override the mapping.
        /// </summary>
        public virtual bool PopulateFromBag (PSObject wrappedObject, PropertyBag bag)
        {
            for (int i = 0; i < bag.size (); i++) {
                if (bag.isBag (i)) {
                    continue;
                }

                if (bag.getName (i).Equals ("__NTError")) {
                    WriteError (new ErrorRecord (new Exception (bag.get (i)),
                                                     "View Object Error.", ErrorCategory.ReadError, this));
                    return false;
                }
                wrappedObject.Properties.Add (new PSNoteProperty (bag.getName (i), bag.get (i)));
            }

            return true;
        }
    }
    // ======================== Server Commands ========================
    // View modules
    [Cmdlet (VerbsCommon.Get, "ViewVC")]
    public class GetViewVC : ViewCmdlet
    {
        /// <summary>
        /// Reply to the single GetViewVC request sent in BeginProcessing; every ProcessRecord call
        /// filters this same bag.
        /// </summary>
        private PropertyBag Response = new PropertyBag ();
        private String[] paramDisplayName;
        private String[] paramDescription;
        private String[] paramName;
        private String[] paramServerName;
        private String[] paramPort;
        private String[] paramUsername;
        private String[] paramComposerUrl;
        private String[] paramComposerUsername;
        /// <summary>
        /// Holds the result of sendRequest; true means an error was already written, and
        /// ProcessRecord then outputs nothing.
        /// </summary>
        private bool ErrorReported = false;
        /// <summary>
        /// Every filter pattern is matched case-insensitively, so "VC*" matches "vc01".
        /// </summary>
        private const WildcardOptions wc_options = WildcardOptions.IgnoreCase;
        /// <summary>
        /// Filter diagnostics for one record: pipeFilterSkipped marks that some filter rejected an
        /// entry, pipeFilterSkippedName holds the first parameter that rejected one, and
        /// pipeFilterSkippedMany marks that a different parameter also rejected one. Together they
        /// choose the not-found message.
        /// </summary>
        private bool pipeFilterSkipped;
        private bool pipeFilterSkippedMany;
        private string pipeFilterSkippedName;

        /// <summary>
        /// Bound from the matching property of each pipeline input object, so the filter values can
        /// change between ProcessRecord calls while the fetched list stays the same.
        /// </summary>
        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on display name for this vCenter server.")]
        public String[] DisplayName {
            get {
                return paramDisplayName;
            }

            set {
                paramDisplayName = value;
            }
        }

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on long description for this vCenter server.")]
        public String[] Description {
            get {
                return paramDescription;
            }

            set {
                paramDescription = value;
            }
        }

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on the host name of this vCenter server.")]
        public String[] Name {
            get {
                return paramName;
            }

            set {
                paramName = value;
            }
        }

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on the host name of this vCenter server.")]
        public String[] ServerName {
            get {
                return paramServerName;
            }

            set {
                paramServerName = value;
            }
        }

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on port number of vCenter service.")]
        public String[] Port {
            get {
                return paramPort;
            }

            set {
                paramPort = value;
            }
        }

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on user name for connecting to vCenter service.")]
        public String[] Username {
            get {
                return paramUsername;
            }

            set {
                paramUsername = value;
            }
        }

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on URL of View Composer service for this vCenter server.")]
        public String[] ComposerUrl {
            get {
                return paramComposerUrl;
            }

            set {
                paramComposerUrl = value;
            }
        }

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on user name for connecting to View Composer service.")]
        public String[] ComposerUsername {
            get {
                return paramComposerUsername;
            }

            set {
                paramComposerUsername = value;
            }
        }

        /// <summary>
        /// Returns true when DisplayName is unset or any of its patterns matches valCompare;
        /// otherwise it records the rejection and returns false. Example: a first rejection by
        /// DisplayName stores "DisplayName"; a later rejection by Port sets pipeFilterSkippedMany,
        /// while further DisplayName rejections change nothing. Each other pipeFilter_ method
        /// follows the same steps for its own parameter.
        /// </summary>
        private bool pipeFilter_DisplayName (String valCompare)
        {
            if (paramDisplayName == null) {return (true);}
            foreach (String val in paramDisplayName) {
                // A new pattern is built for each value on every call. An empty array is not null,
                // so the loop runs zero times and every entry is rejected.
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "DisplayName";
            } else if (pipeFilterSkippedName != "DisplayName") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        private bool pipeFilter_Description (String valCompare)
        {
            if (paramDescription == null) {return (true);}
            foreach (String val in paramDescription) {
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "Description";
            } else if (pipeFilterSkippedName != "Description") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        /// <summary>
        /// ProcessRecord passes the "serverName" field here, while pipeFilter_ServerName receives
        /// the "ServerName" field.
        /// </summary>
        private bool pipeFilter_Name (String valCompare)
        {
            if (paramName == null) {return (true);}
            foreach (String val in paramName) {
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "Name";
            } else if (pipeFilterSkippedName != "Name") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        private bool pipeFilter_ServerName (String valCompare)
        {
            if (paramServerName == null) {return (true);}
            foreach (String val in paramServerName) {
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "ServerName";
            } else if (pipeFilterSkippedName != "ServerName") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        private bool pipeFilter_Port (String valCompare)
        {
            if (paramPort == null) {return (true);}
            foreach (String val in paramPort) {
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "Port";
            } else if (pipeFilterSkippedName != "Port") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        private bool pipeFilter_Username (String valCompare)
        {
            if (paramUsername == null) {return (true);}
            foreach (String val in paramUsername) {
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "Username";
            } else if (pipeFilterSkippedName != "Username") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        private bool pipeFilter_ComposerUrl (String valCompare)
        {
            if (paramComposerUrl == null) {return (true);}
            foreach (String val in paramComposerUrl) {
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "ComposerUrl";
            } else if (pipeFilterSkippedName != "ComposerUrl") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        private bool pipeFilter_ComposerUsername (String valCompare)
        {
            if (paramComposerUsername == null) {return (true);}
            foreach (String val in paramComposerUsername) {
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "ComposerUsername";
            } else if (pipeFilterSkippedName != "ComposerUsername") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        /// <summary>
        /// Fetches the whole list once per invocation with an empty request; all filtering happens
        /// locally in ProcessRecord.
        /// </summary>
        protected override void BeginProcessing ()
        {
            PropertyBag Request = new PropertyBag ();
            ErrorReported = sendRequest ("GetViewVC", Request, Response);
            if (ErrorReported) {
                return;
            }
        }

        /// <summary>
        /// Runs once per pipeline input object, or once when there is none, re-filtering the same
        /// Response each time. Each entry of the "Vc" bag passes through the eight filters in order
        /// and stops at the first that rejects it, so only that filter's rejection is recorded for
        /// the entry.
        /// </summary>
        protected override void ProcessRecord ()
        {
            if (ErrorReported) {
                return;
            }

            // Run through response to report embedded errors/warnings.
            BatchErrorsAndWarnings (Response, "PowershellService::GetViewVC");

            PropertyBag vcBag = Response.getBag ("Vc");
            // Reset for each record, so the not-found message reflects only this record's filter
            // values; pipeFilterSkippedName needs no reset because it is rewritten at the first
            // rejection.
            pipeFilterSkipped = false;
            pipeFilterSkippedMany = false;
            bool outputObject = false;

            for (int i = 0; i < vcBag.size (); i++) {
                String fieldVal;
                // An entry is either a nested bag of fields or a plain name/value pair; for a
                // plain pair, every filter compares against the entry's name instead of a field.
                if (vcBag.isBag (i)) {
                    PropertyBag valuesBag = vcBag.getBag (i);
                    fieldVal = valuesBag.get ("DisplayName");
                } else {
                    fieldVal = vcBag.getName (i);
                }
                if (!pipeFilter_DisplayName (fieldVal)) {continue;}

                if (vcBag.isBag (i)) {
                    PropertyBag valuesBag = vcBag.getBag (i);
                    fieldVal = valuesBag.get ("Description");
                } else {
                    fieldVal = vcBag.getName (i);
                }
                if (!pipeFilter_Description (fieldVal)) {continue;}

                if (vcBag.isBag (i)) {
                    PropertyBag valuesBag = vcBag.getBag (i);
                    fieldVal = valuesBag.get ("serverName");
                } else {
                    fieldVal = vcBag.getName (i);
                }
                // The Name parameter is compared with the "serverName" field; the ServerName
                // parameter below uses "ServerName".
                if (!pipeFilter_Name (fieldVal)) {continue;}

                if (vcBag.isBag (i)) {
                    PropertyBag valuesBag = vcBag.getBag (i);
                    fieldVal = valuesBag.get ("ServerName");
                } else {
                    fieldVal = vcBag.getName (i);
                }
                if (!pipeFilter_ServerName (fieldVal)) {continue;}

                if (vcBag.isBag (i)) {
                    PropertyBag valuesBag = vcBag.getBag (i);
                    fieldVal = valuesBag.get ("Port");
                } else {
                    fieldVal = vcBag.getName (i);
                }
                if (!pipeFilter_Port (fieldVal)) {continue;}

                if (vcBag.isBag (i)) {
                    PropertyBag valuesBag = vcBag.getBag (i);
                    fieldVal = valuesBag.get ("Username");
                } else {
                    fieldVal = vcBag.getName (i);
                }
                if (!pipeFilter_Username (fieldVal)) {continue;}

                if (vcBag.isBag (i)) {
                    PropertyBag valuesBag = vcBag.getBag (i);
                    fieldVal = valuesBag.get ("ComposerUrl");
                } else {
                    fieldVal = vcBag.getName (i);
                }
                if (!pipeFilter_ComposerUrl (fieldVal)) {continue;}

                if (vcBag.isBag (i)) {
                    PropertyBag valuesBag = vcBag.getBag (i);
                    fieldVal = valuesBag.get ("ComposerUsername");
                } else {
                    fieldVal = vcBag.getName (i);
                }
                if (!pipeFilter_ComposerUsername (fieldVal)) {continue;}

                // Reply fields are attached as note properties on top of a ViewVC instance. For a
                // nested-bag entry, the entry's own name is added first as "vc".
                PSObject newObj = new PSObject (new ViewVC ());
                bool objectPopulated = true;

                if (vcBag.isBag (i)) {
                    newObj.Properties.Add (new PSNoteProperty ("vc", vcBag.getName (i)));
                    PropertyBag valuesBag = vcBag.getBag (i);
                    objectPopulated = PopulateFromBag (newObj, valuesBag);
                } else {
                    newObj.Properties.Add (new PSNoteProperty (vcBag.getName (i), vcBag.get (i)));
                }

                if (objectPopulated) {
                    WriteObject (new PSObject (newObj));
                }
                // Set even when population failed, so a record whose matching entries all carried
                // "__NTError" shows those errors but no extra not-found error.
                outputObject = true;
            }

            // Example: with Port set to "9*" and every entry's Port "443", each entry is rejected
            // only by Port, giving "No output object matching the Port parameter". If some entries
            // were rejected by DisplayName instead, the generic "parameters" message is used. An
            // empty list with no rejections gives "No output object".
            if (!outputObject) {
                String reportText;
                if (pipeFilterSkippedMany) {
                    reportText = "No output object matching the parameters";
                } else if (pipeFilterSkipped) {
                    reportText =
                            "No output object matching the " + pipeFilterSkippedName +
                            " parameter";
                } else {
                    reportText = "No output object";
                }
                WriteError (new ErrorRecord (new Exception (reportText),
                                             "No object", ErrorCategory.ObjectNotFound, this));
            }
        }
    }

    // Composer modules
    [Cmdlet (VerbsCommon.Get, "ComposerDomain")]
    public class GetComposerDomain : ViewCmdlet
    {
        /// <summary>
        /// Reply to the single GetComposerDomain request sent in BeginProcessing, filtered again
        /// for each pipeline record.
        /// </summary>
        private PropertyBag Response = new PropertyBag ();
        private String[] paramVc_id;
        private String[] paramDomain;
        private String[] paramUsername;
        private bool ErrorReported = false;
        private const WildcardOptions wc_options = WildcardOptions.IgnoreCase;
        private bool pipeFilterSkipped;
        private bool pipeFilterSkippedMany;
        /// <summary>
        /// Same meaning as in GetViewVC: whether any filter rejected an entry, the first rejecting
        /// parameter, and whether a second, different one did.
        /// </summary>
        private string pipeFilterSkippedName;

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on vCenter server ID with which each Composer Domain is associated.")]
        public String[] Vc_id {
            get {
                return paramVc_id;
            }

            set {
                paramVc_id = value;
            }
        }

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on fully qualified domain name of each Composer Domain.")]
        public String[] Domain {
            get {
                return paramDomain;
            }

            set {
                paramDomain = value;
            }
        }

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Filter based on user name used for administering each domain.")]
        public String[] Username {
            get {
                return paramUsername;
            }

            set {
                paramUsername = value;
            }
        }

        /// <summary>
        /// Returns true when Vc_id is unset or any of its case-insensitive patterns matches;
        /// otherwise records the rejection exactly as the other filters do.
        /// </summary>
        private bool pipeFilter_Vc_id (String valCompare)
        {
            if (paramVc_id == null) {return (true);}
            foreach (String val in paramVc_id) {
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "Vc_id";
            } else if (pipeFilterSkippedName != "Vc_id") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        private bool pipeFilter_Domain (String valCompare)
        {
            if (paramDomain == null) {return (true);}
            foreach (String val in paramDomain) {
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "Domain";
            } else if (pipeFilterSkippedName != "Domain") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        private bool pipeFilter_Username (String valCompare)
        {
            if (paramUsername == null) {return (true);}
            foreach (String val in paramUsername) {
                WildcardPattern pat = new WildcardPattern (val, wc_options);
                if (pat.IsMatch (valCompare)) {return (true);}
            }
            /* Track if skipping due to filter. */
            if (!pipeFilterSkipped) {
                pipeFilterSkipped = true;
                pipeFilterSkippedName = "Username";
            } else if (pipeFilterSkippedName != "Username") {
                pipeFilterSkippedMany = true;
            }
            return (false);
        }

        /// <summary>
        /// Fetches the full domain list once with an empty request; filtering is local.
        /// </summary>
        protected override void BeginProcessing ()
        {
            PropertyBag Request = new PropertyBag ();
            ErrorReported = sendRequest ("GetComposerDomain", Request, Response);
            if (ErrorReported) {
                return;
            }
        }

        /// <summary>
        /// Follows the same steps as GetViewVC.ProcessRecord over the "Domain" bag with three
        /// filters, stopping each entry at the first filter that rejects it.
        /// </summary>
        protected override void ProcessRecord ()
        {
            if (ErrorReported) {
                return;
            }
            // Run through response to report embedded errors/warnings.
            BatchErrorsAndWarnings (Response, "PowershellService::GetComposerDomain");

            PropertyBag listBag = Response.getBag ("Domain");
            pipeFilterSkipped = false;
            pipeFilterSkippedMany = false;
            bool outputObject = false;

            for (int i = 0; i < listBag.size (); i++) {
                String fieldVal;
                if (listBag.isBag (i)) {
                    PropertyBag valuesBag = listBag.getBag (i);
                    fieldVal = valuesBag.get ("Vc_id");
                } else {
                    fieldVal = listBag.getName (i);
                }
                if (!pipeFilter_Vc_id (fieldVal)) {continue;}

                if (listBag.isBag (i)) {
                    PropertyBag valuesBag = listBag.getBag (i);
                    fieldVal = valuesBag.get ("Domain");
                } else {
                    fieldVal = listBag.getName (i);
                }
                if (!pipeFilter_Domain (fieldVal)) {continue;}

                if (listBag.isBag (i)) {
                    PropertyBag valuesBag = listBag.getBag (i);
                    fieldVal = valuesBag.get ("Username");
                } else {
                    fieldVal = listBag.getName (i);
                }
                if (!pipeFilter_Username (fieldVal)) {continue;}

                PSObject newObj = new PSObject (new ComposerDomain ());
                bool objectPopulated = true;

                // Unlike GetViewVC, no note property holding the entry's own name is added; the
                // object carries only the nested bag's fields.
                if (listBag.isBag (i)) {
                    PropertyBag valuesBag = listBag.getBag (i);
                    objectPopulated = PopulateFromBag (newObj, valuesBag);
                } else {
                    newObj.Properties.Add (new PSNoteProperty (listBag.getName (i), listBag.get (i)));
                }

                if (objectPopulated) {
                    WriteObject (new PSObject (newObj));
                }
                // Set even when population failed, so only the errors from PopulateFromBag are
                // shown for that entry.
                outputObject = true;
            }

            if (!outputObject) {
                String reportText;
                if (pipeFilterSkippedMany) {
                    reportText = "No output object matching the parameters";
                } else if (pipeFilterSkipped) {
                    reportText =
                            "No output object matching the " + pipeFilterSkippedName +
                            " parameter";
                } else {
                    reportText = "No output object";
                }
                WriteError (new ErrorRecord (new Exception (reportText),
                                             "No object", ErrorCategory.ObjectNotFound, this));
            }
        }
    }

    // ======================== Server Commands ========================
    // View modules
    [Cmdlet (VerbsCommon.Remove, "ViewVC")]
    public class RemoveViewVC : ViewCmdlet
    {
        /// <summary>
        /// Reply to the most recent per-record request; sendRequest clears it before each send.
        /// </summary>
        private PropertyBag Response = new PropertyBag ();
        private String paramVc_id;
        /// <summary>
        /// Each set flag records that its parameter's setter ran since the last request;
        /// ProcessRecord copies only flagged values and then clears the flags.
        /// </summary>
        private bool setParamVc_id = false;
        private String paramName;
        private bool setParamName = false;

        /// <summary>
        /// Once a request reports an error, the remaining pipeline records are skipped.
        /// </summary>
        private bool ErrorReported = false;

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "ID of the vCenter entry to be removed. " +
            "One of vc_id or Name must be provided.")]
        public String Vc_id {
            get {
                return paramVc_id;
            }

            set {
                paramVc_id = value; setParamVc_id = true;
            }
        }

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "Host name of vCenter to be removed from View. " +
            "Alternative to vc_id.")]
        public String Name {
            get {
                return paramName;
            }

            set {
                paramName = value; setParamName = true;
            }
        }

        /// <summary>
        /// Nothing is fetched up front; each record sends its own request.
        /// </summary>
        protected override void BeginProcessing ()
        {
        }

        protected override void ProcessRecord ()
        {
            if (ErrorReported) {
                return;
            }
            // If neither parameter was set since the last request, the request goes out with no
            // entries; a set but null value is dropped by AddToBag.
            PropertyBag Request = new PropertyBag ();
            if (setParamVc_id) {
                AddToBag (Request, "Vc_id", paramVc_id);
                setParamVc_id = false;
            }
            if (setParamName) {
                AddToBag (Request, "Name", paramName);
                setParamName = false;
            }
            // A failed send stops processing of this and every later record through ErrorReported.
            ErrorReported = sendRequest ("RemoveViewVC", Request, Response);
            if (ErrorReported) {
                return;
            }
            // Run through response to report embedded errors/warnings.
            BatchErrorsAndWarnings (Response, "PowershellService::RemoveViewVC");
        }
    }

    [Cmdlet (VerbsCommon.Remove, "Pool")]
    public class RemovePool : ViewCmdlet
    {
        private PropertyBag Response = new PropertyBag ();
        private String paramPool_id;
        private bool setParamPool_id = false;
        private Boolean paramDeleteFromDisk;
        private bool setParamDeleteFromDisk = false;
        private Boolean paramTerminateSession;
        private bool setParamTerminateSession = false;

        private bool ErrorReported = false;

        /// <summary>
        /// Identifier shared by every request of one invocation, created once in BeginProcessing.
        /// </summary>
        private string cmdletId;

        [Parameter (ValueFromPipelineByPropertyName=true,
            HelpMessage = "ID of the pool to be deleted.")]
        public String Pool_id {
            get {
                return paramPool_id;
            }

            set {
                paramPool_id = value; setParamPool_id = true;
            }
        }

        /// <summary>
        /// Not bound from the pipeline, so its setter runs once at parameter binding; after the
        /// first record clears the flag, later requests leave DeleteFromDisk out.
        /// </summary>
        [Parameter (HelpMessage = "Whether managed VMs in this pool should be deleted from disk. " +
            "Default false (only remove VMs from View).")]
        public Boolean DeleteFromDisk {
            get {
                return paramDeleteFromDisk;
            }

            set {
                paramDeleteFromDisk = value; setParamDeleteFromDisk = true;
            }
        }

        /// <summary>
        /// Bound once like DeleteFromDisk, so only the first request carries TerminateSession.
        /// </summary>
        [Parameter (HelpMessage = "Whether sessions on this pool should be terminated.")]
        public Boolean TerminateSession {
            get {
                return paramTerminateSession;
            }

            set {
                paramTerminateSession = value; setParamTerminateSession = true;
            }
        }

        protected override void BeginProcessing ()
        {
            // A fresh GUID per invocation, so requests from separate runs carry different
            // identifiers.
            cmdletId = Guid.NewGuid ().ToString ();
        }

        protected override void ProcessRecord ()
        {
            if (ErrorReported) {
                return;
            }
            PropertyBag Request = new PropertyBag ();
            if (setParamPool_id) {
                AddToBag (Request, "Pool_id", paramPool_id);
                setParamPool_id = false;
            }
            if (setParamDeleteFromDisk) {
                AddToBag (Request, "DeleteFromDisk", paramDeleteFromDisk);
                setParamDeleteFromDisk = false;
            }
            if (setParamTerminateSession) {
                AddToBag (Request, "TerminateSession", paramTerminateSession);
                setParamTerminateSession = false;
            }

            // Every per-record request carries the invocation's identifier, the same value that
            // the closing request in EndProcessing sends.
            Request.set ("__CMDLET-ID__", cmdletId);
            ErrorReported = sendRequest ("RemovePool", Request, Response);
            if (ErrorReported) {
                return;
            }
            // Run through response to report embedded errors/warnings.
            BatchErrorsAndWarnings (Response, "PowershellService::RemovePool");
        }

        /// <summary>
        /// After all records, sends a final RemovePool request carrying only the identifier and
        /// "__CMDLET-END__" set to "true". It is sent whether or not an earlier request reported an
        /// error.
        /// </summary>
        protected override void EndProcessing ()
        {
            PropertyBag Request = new PropertyBag ();
            Request.set ("__CMDLET-ID__", cmdletId);
            Request.set ("__CMDLET-END__", "true");
            ErrorReported = sendRequest ("RemovePool", Request, Response);
        }
    }
}
