/*
 * Exports a network label spec for a linked-clone pool, built from a parent VM and snapshot
 * instead of a template. Each bound parameter is recorded with a flag, and ProcessRecord copies
 * the flagged values into a PropertyBag in declaration order. Before sending, it checks that
 * MaxVMsPerNetworkLabel converts to an Int32, then sends the bag as an
 * "ExportNetworkLabelSpecForLinkedClone" request. Errors and warnings in the shared Response bag
 * go to BatchErrorsAndWarnings. Any failure sets ErrorReported, which turns every later pipeline
 * record into a no-op.
 */
using System;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
	[Cmdlet(VerbsData.Export, "NetworkLabelSpecForLinkedClone")]
	public class ExportNetworkLabelSpecForLinkedClone : ViewCmdlet {
		/// <summary>
		/// The value/flag pairs let ProcessRecord tell an unbound parameter apart from one bound to
		/// its default, so only parameters the caller supplied reach the bag.
		/// </summary>
		private string paramVc_id;
		private bool setParamVc_id = false;
		private string paramClusterPath;
		private bool setParamClusterPath = false;
		private string paramParentVmPath;
		private bool setParamParentVmPath = false;
		private string paramParentSnapshotPath;
		private bool setParamParentSnapshotPath = false;
		private string paramMaxVMsPerNetworkLabel;
		private bool setParamMaxVMsPerNetworkLabel = false;
		private bool paramFailIfNoNetworkFound;
		private bool setParamFailIfNoNetworkFound = false;
		private string paramNetworkLabelConfigFile;
		private bool setParamNetworkLabelConfigFile = false;
		/// <summary>
		/// Checked at the top of ProcessRecord; after one validation or request failure, every
		/// remaining record in the pipeline is skipped.
		/// </summary>
		private bool ErrorReported = false;
		[Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="ID of vCenter server that manages the VMs for this pool. Can be obtained from Get-ViewVC.")]
		public string Vc_id {
			get {
				return paramVc_id;
			}
			set {
				paramVc_id = value;
				setParamVc_id = true;
			}
		}
		[Parameter(HelpMessage="Path to a host cluster to be used for a linked clone pool deployment")]
		public string ClusterPath {
			get {
				return paramClusterPath;
			}
			set {
				paramClusterPath = value;
				setParamClusterPath = true;
			}
		}
		[Parameter(HelpMessage="Path to a virtual machine to be used as the parent VM for a linked clone pool.")]
		public string ParentVmPath {
			get {
				return paramParentVmPath;
			}
			set {
				paramParentVmPath = value;
				setParamParentVmPath = true;
			}
		}
		[Parameter(HelpMessage="Path to the snapshot that is to be used as the image for the linked clone pool. This snapshot must be on the parent VM.")]
		public string ParentSnapshotPath {
			get {
				return paramParentSnapshotPath;
			}
			set {
				paramParentSnapshotPath = value;
				setParamParentSnapshotPath = true;
			}
		}
		[Parameter(HelpMessage="Maximum number of VMs to be provisioned for a network label.")]
		public string MaxVMsPerNetworkLabel {
			get {
				return paramMaxVMsPerNetworkLabel;
			}
			set {
				paramMaxVMsPerNetworkLabel = value;
				setParamMaxVMsPerNetworkLabel = true;
			}
		}
		[Parameter(HelpMessage="Fail the Cmdlet if there's no suitable network label found on the cluster")]
		public bool FailIfNoNetworkFound {
			get {
				return paramFailIfNoNetworkFound;
			}
			set {
				paramFailIfNoNetworkFound = value;
				setParamFailIfNoNetworkFound = true;
			}
		}
		[Parameter(HelpMessage="File Location for the generated Network Label configuration file.")]
		public string NetworkLabelConfigFile {
			get {
				return paramNetworkLabelConfigFile;
			}
			set {
				paramNetworkLabelConfigFile = value;
				setParamNetworkLabelConfigFile = true;
			}
		}

		protected override void BeginProcessing () {
		}

		protected override void ProcessRecord () {
			if(ErrorReported)
				return;
			PropertyBag bag = new PropertyBag();
			if(setParamVc_id) {
				AddToBag(bag, "Vc_id", paramVc_id);
				// Vc_id is the only flag reset here, so it is re-added only when the next record
				// binds it again through ValueFromPipelineByPropertyName, while the other
				// parameters keep being sent.
				setParamVc_id = false;
			}
			if(setParamClusterPath) {
				AddToBag(bag, "ClusterPath", paramClusterPath);
			}
			if(setParamParentVmPath) {
				AddToBag(bag, "ParentVmPath", paramParentVmPath);
			}
			if(setParamParentSnapshotPath) {
				// The snapshot is sent alongside ParentVmPath as a separate key; this method does
				// not check that the two belong together.
				AddToBag(bag, "ParentSnapshotPath", paramParentSnapshotPath);
			}
			if(setParamMaxVMsPerNetworkLabel) {
				AddToBag(bag, "MaxVMsPerNetworkLabel", paramMaxVMsPerNetworkLabel);
			}
			try {
				// The result is discarded and the conversion only validates the text, e.g. "10"
				// passes, "ten" throws FormatException and "99999999999" throws OverflowException;
				// either error leaves the two later parameters out of the bag and sends no
				// request.
				Convert.ToInt32(bag.get("MaxVMsPerNetworkLabel"));
			} catch (FormatException) {
				WriteError(new ErrorRecord(new Exception("Parameter 'MaxVMsPerNetworkLabel=" + bag.get("MaxVMsPerNetworkLabel") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
				ErrorReported = true;
				return;
			} catch (OverflowException) {
				WriteError(new ErrorRecord(new Exception("Parameter 'MaxVMsPerNetworkLabel=" + bag.get("MaxVMsPerNetworkLabel") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
				ErrorReported = true;
				return;
			}
			if(setParamFailIfNoNetworkFound) {
				AddToBag(bag, "FailIfNoNetworkFound", paramFailIfNoNetworkFound);
			}
			if(setParamNetworkLabelConfigFile) {
				AddToBag(bag, "NetworkLabelConfigFile", paramNetworkLabelConfigFile);
			}
			// The boolean result becomes ErrorReported; true returns before batching and stops
			// every later record.
			ErrorReported = sendRequest("ExportNetworkLabelSpecForLinkedClone", bag, Response);
			if(ErrorReported)
				return;
			BatchErrorsAndWarnings(Response, "PowershellService::ExportNetworkLabelSpecForLinkedClone");
		}
		/// <summary>
		/// Created once for the cmdlet instance and passed to every sendRequest call.
		/// </summary>
		PropertyBag Response = new PropertyBag();
	}
}
