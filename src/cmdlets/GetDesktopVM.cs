using System;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets
{
	/// <summary>
	/// <para type="synopsis">Provides information about virtual machines.  You can filter the returned data by specifying parameters with this command.</para>
	/// <para type="description">Provides information about virtual machines.  You can filter the returned data by specifying parameters with this command.</para>
	/// </summary>
	[Cmdlet(VerbsCommon.Get, "DesktopVM")]
	public class GetDesktopVM : ViewCmdlet
	{
		/// <summary>
		/// Filled once by BeginProcessing and read again on every ProcessRecord call, so each piped
		/// record is filtered against the same server reply.
		/// </summary>
		private PropertyBag Response = new PropertyBag();

		private string[] paramVc_id;
		private string[] paramName;
		private string[] paramPool_id;
		private string[] paramIsInPool;
		private string[] paramIsLinkedClone;
		private string[] paramComposerTask;
		/// <summary>
		/// The set flags record whether the caller gave PoolType or getNetworkLabel at all. An
		/// omitted bool is then left out of the request rather than sent as false.
		/// </summary>
		private string paramPoolType;
		private bool setParamPoolType;
		private bool paramgetNetworkLabel;
		private bool setParamgetNetworkLabel;

		private WildcardOptions wc_options = WildcardOptions.IgnoreCase;
		private bool ErrorReported = false;
		private bool pipeFilterSkipped = false;
		private bool pipeFilterSkippedMany = false;
		private string pipeFilterSkippedName;

		/// <summary>
		/// <para type="description">Filter on vCenter server ID (as returned by Get-ViewVC).</para>
		/// </summary>
		[Parameter(
			ValueFromPipelineByPropertyName = true,
			HelpMessage = "Filter on vCenter server ID (as returned by Get-ViewVC)."
		)]
		public string[] Vc_id
		{
			get { return paramVc_id;  }
			set { paramVc_id = value; }
		}

		/// <summary>
		/// <para type="description">Filter on name of VM as in vCenter.</para>
		/// </summary>
		[Parameter(
			ValueFromPipelineByPropertyName = true,
			HelpMessage = "Filter on name of VM as in vCenter."
		)]
		public string[] Name
		{
			get { return paramName;  }
			set { paramName = value; }
		}

		/// <summary>
		/// <para type="description">Filter on pool ID (if any).</para>
		/// </summary>
		[Parameter(
			ValueFromPipelineByPropertyName = true,
			HelpMessage = "Filter on pool ID (if any)."
		)]
		public string[] Pool_id
		{
			get { return paramPool_id;  }
			set { paramPool_id = value; }
		}

		/// <summary>
		/// <para type="description">Filter on whether or not this VM is part of a pool.  Can be 'true' or 'false'.</para>
		/// </summary>
		[Parameter(
			ValueFromPipelineByPropertyName = true,
			HelpMessage = "Filter on whether or not this VM is part of a pool. Can be 'true' or 'false'."
		)]
		public string[] IsInPool
		{
			get { return paramIsInPool;  }
			set { paramIsInPool = value; }
		}

		/// <summary>
		/// <para type="description">Filter on whether this VM is a Linked Clone (applies to VMs in pools only).  Can be 'true' or 'false'.</para>
		/// </summary>
		[Parameter(
			ValueFromPipelineByPropertyName = true,
			HelpMessage = "Filter on whether this VM is a Linked Clone (applies to VMs in pools only). Can be 'true' or 'false'."
		)]
		public string[] IsLinkedClone
		{
			get { return paramIsLinkedClone;  }
			set { paramIsLinkedClone = value; }
		}

		/// <summary>
		/// <para type="description">Filter on the current Composer task scheduled on this VM (if any).  Can be one of 'refresh', 'resync', 'rebalance', 'attachUdd', 'detachUdd', 'replaceUdd', or 'mkChkPoint'.</para>
		/// </summary>
		[Parameter(
			ValueFromPipelineByPropertyName = true,
			HelpMessage = "Filter on the current Composer task scheduled on this VM (if any). Can be one of 'refresh', 'resync', 'rebalance', 'attachUdd', 'detachUdd', 'replaceUdd', or 'mkChkPoint'."
		)]
		public string[] ComposerTask
		{
			get { return paramComposerTask;  }
			set { paramComposerTask = value; }
		}

		/// <summary>
		/// <para type="description">List only VMs suitable for the specified pool type.  For example: setting poolType to 'Manual' will lists only VMs that are suitable for adding to a manual pool and are not already in one.  If not specified, all VMs across every vCenter are listed (subject to other filtering).  Can be 'Manual' or 'TransferServer'.</para>
		/// </summary>
		[Parameter(
			HelpMessage = "List only VMs suitable for the specified pool type. For example: setting poolType to 'Manual' will lists only VMs that are suitable for adding to a manual pool and are not already in one. If not specified, all VMs across every vCenter are listed (subject to other filtering). Can be 'Manual' or 'TransferServer'."
		)]
		public string PoolType
		{
			get { return paramPoolType;  }
			set { paramPoolType = value; setParamPoolType = true; }
		}

		/// <summary>
		/// <para type="description">Include network label information for each VM network adapter in the output.</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Include network label information for each VM network adapter in the output."
		)]
		public bool getNetworkLabel
		{
			get { return paramgetNetworkLabel;  }
			set { paramgetNetworkLabel = value; setParamgetNetworkLabel = true; }
		}

		/// <summary>
		/// A null parameter lets every value through. Otherwise any case-insensitive wildcard match
		/// passes, and an empty array matches nothing. On rejection the first rejecting parameter
		/// is remembered, and a rejection by a different one sets the "many" flag. For example,
		/// Name rejecting one VM and Pool_id another gives the generic message.
		/// </summary>
		private bool pipeFilter_Vc_id(System.String valCompare)
		{
			if (paramVc_id == null) {
				return true;
			}
			foreach (System.String pat in paramVc_id) {
				WildcardPattern pattern = new WildcardPattern(pat, wc_options);
				if (pattern.IsMatch(valCompare)) {
					return true;
				}
			}
			if (!pipeFilterSkipped) {
				pipeFilterSkipped = true;
				pipeFilterSkippedName = "Vc_id";
			} else if (pipeFilterSkippedName != "Vc_id") {
				pipeFilterSkippedMany = true;
			}
			return false;
		}

		private bool pipeFilter_Name(System.String valCompare)
		{
			if (paramName == null) {
				return true;
			}
			foreach (System.String pat in paramName) {
				WildcardPattern pattern = new WildcardPattern(pat, wc_options);
				if (pattern.IsMatch(valCompare)) {
					return true;
				}
			}
			if (!pipeFilterSkipped) {
				pipeFilterSkipped = true;
				pipeFilterSkippedName = "Name";
			} else if (pipeFilterSkippedName != "Name") {
				pipeFilterSkippedMany = true;
			}
			return false;
		}

		private bool pipeFilter_Pool_id(System.String valCompare)
		{
			if (paramPool_id == null) {
				return true;
			}
			foreach (System.String pat in paramPool_id) {
				WildcardPattern pattern = new WildcardPattern(pat, wc_options);
				if (pattern.IsMatch(valCompare)) {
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

		private bool pipeFilter_IsInPool(System.String valCompare)
		{
			if (paramIsInPool == null) {
				return true;
			}
			foreach (System.String pat in paramIsInPool) {
				WildcardPattern pattern = new WildcardPattern(pat, wc_options);
				if (pattern.IsMatch(valCompare)) {
					return true;
				}
			}
			if (!pipeFilterSkipped) {
				pipeFilterSkipped = true;
				pipeFilterSkippedName = "IsInPool";
			} else if (pipeFilterSkippedName != "IsInPool") {
				pipeFilterSkippedMany = true;
			}
			return false;
		}

		private bool pipeFilter_IsLinkedClone(System.String valCompare)
		{
			if (paramIsLinkedClone == null) {
				return true;
			}
			foreach (System.String pat in paramIsLinkedClone) {
				WildcardPattern pattern = new WildcardPattern(pat, wc_options);
				if (pattern.IsMatch(valCompare)) {
					return true;
				}
			}
			if (!pipeFilterSkipped) {
				pipeFilterSkipped = true;
				pipeFilterSkippedName = "IsLinkedClone";
			} else if (pipeFilterSkippedName != "IsLinkedClone") {
				pipeFilterSkippedMany = true;
			}
			return false;
		}

		private bool pipeFilter_ComposerTask(System.String valCompare)
		{
			if (paramComposerTask == null) {
				return true;
			}
			foreach (System.String pat in paramComposerTask) {
				WildcardPattern pattern = new WildcardPattern(pat, wc_options);
				if (pattern.IsMatch(valCompare)) {
					return true;
				}
			}
			if (!pipeFilterSkipped) {
				pipeFilterSkipped = true;
				pipeFilterSkippedName = "ComposerTask";
			} else if (pipeFilterSkippedName != "ComposerTask") {
				pipeFilterSkippedMany = true;
			}
			return false;
		}

		/// <summary>
		/// Only PoolType and getNetworkLabel go to the server, and they are not pipeline-bound, so
		/// their values are already known here. The wildcard parameters can change per piped
		/// record, so they are applied locally in ProcessRecord.
		/// </summary>
		protected override void BeginProcessing()
		{
			PropertyBag requestBag = new PropertyBag();
			if (setParamPoolType) {
				AddToBag(requestBag, "PoolType", paramPoolType);
				setParamPoolType = false;
			}

			if (setParamgetNetworkLabel) {
				AddToBag(requestBag, "getNetworkLabel", paramgetNetworkLabel);
				setParamgetNetworkLabel = false;
			}

			// A true result stops all later processing, and ProcessRecord then returns without
			// output or a not-found error.
			ErrorReported = sendRequest("GetDesktopVM", requestBag, Response);
			if (ErrorReported)
				return;
		}

		protected override void ProcessRecord()
		{
			if (ErrorReported)
				return;

			BatchErrorsAndWarnings(Response, "PowershellService::GetDesktopVM");
			PropertyBag theVMs = Response.getBag ("Vm");

			// Reset on every record so the not-found message describes only this record's
			// filtering.
			pipeFilterSkipped = false;
			pipeFilterSkippedMany = false;
			bool outputObject = false;
			// Filters run in a fixed order and the first failure skips the VM, so only that filter
			// is recorded for it.
			for (int i = 0; i < theVMs.size (); i++) {
				string theValue;
				if (theVMs.isBag (i)) {
					PropertyBag obj = theVMs.getBag (i);
					theValue = obj.get ("Vc_id");
				} else {
					// For an entry that is not a bag, its name stands in as the compared value for
					// every filter.
					theValue = theVMs.getName (i);
				}
				if (!pipeFilter_Vc_id(theValue)) {
					continue;
				}
				if (theVMs.isBag (i)) {
					PropertyBag obj = theVMs.getBag (i);
					theValue = obj.get ("Name");
				} else {
					theValue = theVMs.getName (i);
				}
				if (!pipeFilter_Name(theValue)) {
					continue;
				}
				if (theVMs.isBag (i)) {
					PropertyBag obj = theVMs.getBag (i);
					theValue = obj.get ("Pool_id");
				} else {
					theValue = theVMs.getName (i);
				}
				if (!pipeFilter_Pool_id(theValue)) {
					continue;
				}
				if (theVMs.isBag (i)) {
					PropertyBag obj = theVMs.getBag (i);
					theValue = obj.get ("IsInPool");
				} else {
					theValue = theVMs.getName (i);
				}
				if (!pipeFilter_IsInPool(theValue)) {
					continue;
				}
				if (theVMs.isBag (i)) {
					PropertyBag obj = theVMs.getBag (i);
					theValue = obj.get ("IsLinkedClone");
				} else {
					theValue = theVMs.getName (i);
				}
				if (!pipeFilter_IsLinkedClone(theValue)) {
					continue;
				}
				if (theVMs.isBag (i)) {
					PropertyBag obj = theVMs.getBag (i);
					theValue = obj.get ("ComposerTask");
				} else {
					theValue = theVMs.getName (i);
				}
				if (!pipeFilter_ComposerTask(theValue)) {
					continue;
				}
				PSObject theObj = new PSObject (new DesktopVM ());

				bool objectPopulated = true;
				if (theVMs.isBag (i)) {
					// A bag entry's own name becomes the "vm" property before its fields are
					// copied. PopulateFromBag can still decline the object.
					theObj.Properties.Add (new PSNoteProperty ("vm", theVMs.getName (i)));
					PropertyBag obj = theVMs.getBag (i);
					objectPopulated = PopulateFromBag (theObj, obj);
				} else {
					// A plain entry becomes a single property named after the entry.
					theObj.Properties.Add (new PSNoteProperty (theVMs.getName (i), theVMs.get (i)));
				}

				if (objectPopulated) {
					WriteObject(new PSObject(theObj));
				}

				// Set for every entry that passed the filters, whether or not it was written, so a
				// declined entry still suppresses the not-found error.
				outputObject = true;
			}

			// The message names the single parameter that rejected entries, or falls back to a
			// generic text when several did or none were given.
			if (!outputObject) {
				string errMsg;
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
