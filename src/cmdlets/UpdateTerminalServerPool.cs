/*
 * Updates a terminal server pool's settings. Each bound parameter is recorded with a flag;
 * ProcessRecord checks the lengths of the pool id, description and display name, then copies the
 * flagged values into a PropertyBag and clears each flag. Every request carries a GUID created in
 * BeginProcessing under "__CMDLET-ID__", which tags all records of one pipeline run as a single
 * invocation. EndProcessing sends one more request with that id and "__CMDLET-END__" set to
 * "true". A length or request failure sets ErrorReported, and every later record is then skipped.
 */
using System;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
	[Cmdlet(VerbsData.Update, "TerminalServerPool")]
	public class UpdateTerminalServerPool : ViewCmdlet {
		private string paramPool_id;
		private bool setParamPool_id = false;
		private string paramDescription;
		private bool setParamDescription = false;
		private string paramDisplayName;
		private bool setParamDisplayName = false;
		private bool paramDisabled;
		private bool setParamDisabled = false;
		private string paramAutoLogoffTime;
		private bool setParamAutoLogoffTime = false;
		private string paramFlashQuality;
		private bool setParamFlashQuality = false;
		private string paramFlashThrottling;
		private bool setParamFlashThrottling = false;
		private string paramFolderId;
		private bool setParamFolderId = false;
		/// <summary>
		/// Set when a length check or sendRequest fails; ProcessRecord returns at once while it is
		/// true.
		/// </summary>
		private bool ErrorReported = false;
		/// <summary>
		/// Produced once per invocation in BeginProcessing and reused by every ProcessRecord
		/// request and by the closing request, so all of them share one identifier.
		/// </summary>
		private string cmdletId;
		[Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="Unique name used to identify this pool.")]
		public string Pool_id {
			get {
				return paramPool_id;
			}
			set {
				paramPool_id = value;
				setParamPool_id = true;
			}
		}
		[Parameter(HelpMessage="Long description for pool. This description is only shown on the Summary tab for a pool within View Administrator.")]
		public string Description {
			get {
				return paramDescription;
			}
			set {
				paramDescription = value;
				setParamDescription = true;
			}
		}
		[Parameter(HelpMessage="The display name that users see when they connect to View Client. If the display name is left blank, the value of pool_id is used.")]
		public string DisplayName {
			get {
				return paramDisplayName;
			}
			set {
				paramDisplayName = value;
				setParamDisplayName = true;
			}
		}
		[Parameter(HelpMessage="If disabled, users cannot launch sessions in this pool. Existing sessions are unaffected by any change in this value.")]
		public bool Disabled {
			get {
				return paramDisabled;
			}
			set {
				paramDisabled = value;
				setParamDisabled = true;
			}
		}
		[Parameter(HelpMessage="Time after a desktop session has disconnected before that session is automatically logged off. Can be 'Never', 'Immediately', or an integer number of minutes.")]
		public string AutoLogoffTime {
			get {
				return paramAutoLogoffTime;
			}
			set {
				paramAutoLogoffTime = value;
				setParamAutoLogoffTime = true;
			}
		}
		[Parameter(HelpMessage="Adobe Flash quality. This setting determines the image quality for rendering flash movies. Can be 'NO_CONTROL', 'LOW', 'MEDIUM', or 'HIGH'. Lower quality results in less bandwidth usage.")]
		public string FlashQuality {
			get {
				return paramFlashQuality;
			}
			set {
				paramFlashQuality = value;
				setParamFlashQuality = true;
			}
		}
		[Parameter(HelpMessage="Adobe Flash throttling. This setting affects the frame rate of the flash movie. If enabled, the number of frames per second is reduced based on the aggressiveness level. Can be 'DISABLED', 'CONSERVATIVE', 'MODERATE', or 'AGGRESSIVE'. More aggressive throttling results in less bandwidth usage.")]
		public string FlashThrottling {
			get {
				return paramFlashThrottling;
			}
			set {
				paramFlashThrottling = value;
				setParamFlashThrottling = true;
			}
		}
		[Parameter(HelpMessage="View folder for this pool. View folders can organize the pools in your organization. They can also be used for delegated administration.")]
		public string FolderId {
			get {
				return paramFolderId;
			}
			set {
				paramFolderId = value;
				setParamFolderId = true;
			}
		}

		protected override void BeginProcessing () {
			// Runs before any record, so cmdletId is set by the time ProcessRecord and
			// EndProcessing read it.
			cmdletId = Guid.NewGuid().ToString();
		}

		protected override void ProcessRecord () {
			if(ErrorReported)
				return;
			PropertyBag bag = new PropertyBag();
			// The check reads the field, not the flag, so a value kept from an earlier record is
			// checked again even when this record did not bind it; e.g. a 65-character id fails,
			// and a 64-character one passes.
			if(this.paramPool_id != null) {
				if(this.paramPool_id.Length > 64) {
					// Returning here throws away the partly filled bag, so nothing is sent for
					// this record and nothing is sent for any later record.
					WriteError(new ErrorRecord(new Exception("Parameter 'Pool_id' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
					ErrorReported = true;
					return;
				}
			}
			if(setParamPool_id) {
				AddToBag(bag, "Pool_id", paramPool_id);
				// Clearing each flag after use means a later pipeline record sends only the
				// parameters it binds itself; the field keeps its old value but is not re-sent.
				setParamPool_id = false;
			}
			if(this.paramDescription != null) {
				// A description of 1025 characters is rejected; by then Pool_id has already been
				// added to the bag, but that bag is thrown away unsent.
				if(this.paramDescription.Length > 1024) {
					WriteError(new ErrorRecord(new Exception("Parameter 'Description' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
					ErrorReported = true;
					return;
				}
			}
			if(setParamDescription) {
				AddToBag(bag, "Description", paramDescription);
				setParamDescription = false;
			}
			if(this.paramDisplayName != null) {
				// The limit here is 256 characters. Disabled, AutoLogoffTime, FlashQuality,
				// FlashThrottling and FolderId are added without any checks.
				if(this.paramDisplayName.Length > 256) {
					WriteError(new ErrorRecord(new Exception("Parameter 'DisplayName' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
					ErrorReported = true;
					return;
				}
			}
			if(setParamDisplayName) {
				AddToBag(bag, "DisplayName", paramDisplayName);
				setParamDisplayName = false;
			}
			if(setParamDisabled) {
				AddToBag(bag, "Disabled", paramDisabled);
				setParamDisabled = false;
			}
			if(setParamAutoLogoffTime) {
				AddToBag(bag, "AutoLogoffTime", paramAutoLogoffTime);
				setParamAutoLogoffTime = false;
			}
			if(setParamFlashQuality) {
				AddToBag(bag, "FlashQuality", paramFlashQuality);
				setParamFlashQuality = false;
			}
			if(setParamFlashThrottling) {
				AddToBag(bag, "FlashThrottling", paramFlashThrottling);
				setParamFlashThrottling = false;
			}
			if(setParamFolderId) {
				AddToBag(bag, "FolderId", paramFolderId);
				setParamFolderId = false;
			}
			// Set after all parameters, so the id key is always in the bag, even when no parameter
			// was bound for this record.
			bag.set("__CMDLET-ID__", cmdletId);
			// A true result is stored as ErrorReported and skips batching for this record and
			// processing of every later one.
			ErrorReported = sendRequest("UpdateTerminalServerPool", bag, Response);
			if(ErrorReported)
				return;
			BatchErrorsAndWarnings(Response, "PowershellService::UpdateTerminalServerPool");
		}

		PropertyBag Response = new PropertyBag();

		/// <summary>
		/// Sends a bag that holds only the invocation id and the end marker, using the same request
		/// name and shared Response bag. ErrorReported is not checked first, so this request goes
		/// out even after an earlier record failed.
		/// </summary>
		protected override void EndProcessing()
		{
			PropertyBag bag = new PropertyBag();
			bag.set("__CMDLET-ID__", cmdletId);
			bag.set("__CMDLET-END__", "true");
			// The result is stored in ErrorReported, but nothing after this uses it, and the
			// response is not passed to BatchErrorsAndWarnings.
			ErrorReported = sendRequest("UpdateTerminalServerPool", bag, Response);
			if(ErrorReported)
				return;
		}
	}
}
