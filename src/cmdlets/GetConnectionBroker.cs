/*
 * Gets connection server and security server settings: BeginProcessing sends one
 * "GetConnectionBroker" request with an empty request bag and stores the reply in Response.
 * ProcessRecord then walks the reply's "Broker" entries and drops those rejected by the Broker_id
 * wildcard filter. It wraps each remaining entry as a PSObject over a ConnectionBroker and writes
 * it out. The filter and ProcessRecord share the pipeFilterSkipped fields, so the final error can
 * name the parameter that rejected entries. If sendRequest reports an error, ErrorReported makes
 * ProcessRecord skip all work.
 */
using System;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets
{
	/// <summary>
	/// <para type="synopsis">Provides configuration information about connection servers or security servers.  You can filter the returned data by specifying parameters with this command.</para>
	/// <para type="description">Provides configuration information about connection servers or security servers.  You can filter the returned data by specifying parameters with this command.</para>
	/// </summary>
	[Cmdlet(VerbsCommon.Get, "ConnectionBroker")]
	public class GetConnectionBroker : ViewCmdlet
	{
		/// <summary>
		/// Filled once by BeginProcessing and read by every ProcessRecord call, so each piped
		/// record re-filters the same reply.
		/// </summary>
		private PropertyBag Response = new PropertyBag();

		private string[] paramBroker_id;

		private WildcardOptions wc_options = WildcardOptions.IgnoreCase;
		private bool ErrorReported = false;
		private bool pipeFilterSkipped = false;
		private bool pipeFilterSkippedMany = false;
		private string pipeFilterSkippedName;

		/// <summary>
		/// <para type="description">Filter based on Connection Server/Security Server ID (typically the host name).</para>
		/// </summary>
		[Parameter(
			Position = 0,
			ValueFromPipelineByPropertyName = true,
			HelpMessage = "Filter based on Connection Server/Security Server ID (typically the host name)."
		)]
		public string[] Broker_id
		{
			get { return paramBroker_id;  }
			set { paramBroker_id = value; }
		}

		/// <summary>
		/// Returns true when no patterns were given or any pattern matches case-insensitively; for
		/// example, "cs*" matches "CS01". On a miss it records "Broker_id" as the rejecting
		/// parameter, and sets pipeFilterSkippedMany if another parameter was recorded first.
		/// </summary>
		private bool pipeFilter_Broker_id(System.String valCompare)
		{
			if (paramBroker_id == null) {
				return true;
			}
			foreach (System.String pat in paramBroker_id) {
				WildcardPattern pattern = new WildcardPattern(pat, wc_options);
				if (pattern.IsMatch(valCompare)) {
					return true;
				}
			}
			if (!pipeFilterSkipped) {
				pipeFilterSkipped = true;
				pipeFilterSkippedName = "Broker_id";
			} else if (pipeFilterSkippedName != "Broker_id") {
				pipeFilterSkippedMany = true;
			}
			return false;
		}

		protected override void BeginProcessing()
		{
			PropertyBag requestBag = new PropertyBag();

			ErrorReported = sendRequest("GetConnectionBroker", requestBag, Response);
			if (ErrorReported)
				return;
		}

		protected override void ProcessRecord()
		{
			if (ErrorReported)
				return;

			BatchErrorsAndWarnings(Response, "PowershellService::GetConnectionBroker");
			PropertyBag theConnectionBroker = Response.getBag ("Broker");

			// Reset here so the error message reflects only this record's filtering.
			pipeFilterSkipped = false;
			pipeFilterSkippedMany = false;
			bool outputObject = false;
			for (int i = 0; i < theConnectionBroker.size (); i++) {
				string theValue;
				// A bag entry is matched on its Broker_id field, while a plain name/value entry is
				// matched on its name.
				if (theConnectionBroker.isBag (i)) {
					PropertyBag obj = theConnectionBroker.getBag (i);
					theValue = obj.get ("Broker_id");
				} else {
					theValue = theConnectionBroker.getName (i);
				}
				if (!pipeFilter_Broker_id(theValue)) {
					continue;
				}
				PSObject theObj = new PSObject (new ConnectionBroker ());

				bool objectPopulated = true;
				if (theConnectionBroker.isBag (i)) {
					// The entry's name becomes a "broker" property, and PopulateFromBag copies the
					// bag's fields onto the object.
					theObj.Properties.Add (new PSNoteProperty ("broker", theConnectionBroker.getName (i)));
					PropertyBag obj = theConnectionBroker.getBag (i);
					objectPopulated = PopulateFromBag (theObj, obj);
				} else {
					theObj.Properties.Add (new PSNoteProperty (theConnectionBroker.getName (i), theConnectionBroker.get (i)));
				}

				if (objectPopulated) {
					WriteObject(new PSObject(theObj));
				}

				// Set even when population fails, so an entry that passed the filter still
				// prevents the "No output object" error.
				outputObject = true;
			}

			if (!outputObject) {
				string errMsg;
				// Picks the most specific cause: several parameters rejected entries, one named
				// parameter did, or the reply held no entries.
				if (pipeFilterSkippedMany) {
					errMsg = "No output object matching the parameters";
				} else if (pipeFilterSkipped) {
					errMsg = "No output object matching the " + pipeFilterSkippedName + " parameter";
				} else {
					errMsg = "No output object";
				}
				base.WriteError(new ErrorRecord(new System.Exception(errMsg), "No object", ErrorCategory.ObjectNotFound, this));
			}
		}
	}
}
