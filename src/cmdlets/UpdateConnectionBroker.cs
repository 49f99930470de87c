using System;
using System.Management.Automation;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets
{
	/// <summary>
	/// <para type="synopsis">Provides the ability to change settings on a connection server or security server.  You can select the specific setting to be changed by specifying a parameter with this command.  Specify parameters must come with a corresponsing argument.  For boolean type parameters, specify the value as either 'true' or 'false'.</para>
	/// <para type="description">Provides the ability to change settings on a connection server or security server.  You can select the specific setting to be changed by specifying a parameter with this command.  Specify parameters must come with a corresponsing argument.  For boolean type parameters, specify the value as either 'true' or 'false'.</para>
	/// </summary>
	[Cmdlet(VerbsData.Update, "ConnectionBroker")]
	public class UpdateConnectionBroker : ViewCmdlet
	{
		/// <summary>
		/// A single response bag for this cmdlet instance, reused by every sendRequest call in the
		/// pipeline.
		/// </summary>
		private PropertyBag Response = new PropertyBag();

		/// <summary>
		/// The fields come in pairs: a value and a setParam flag raised only by the property
		/// setter. Every bool parameter defaults to false, so the flag is the only way to tell an
		/// explicit false from an omitted setting.
		/// </summary>
		private string paramBroker_id;
		private bool setParamBroker_id;
		private bool paramDirectConnect;
		private bool setParamDirectConnect;
		private bool paramDirectPCoIP;
		private bool setParamDirectPCoIP;
		private bool paramClearNodeSecret;
		private bool setParamClearNodeSecret;
		private string paramExternalUrl;
		private bool setParamExternalUrl;
		private string paramExternalPCoIPUrl;
		private bool setParamExternalPCoIPUrl;
		private string paramLdapBackupFolder;
		private bool setParamLdapBackupFolder;
		private string paramLdapBackupFrequency;
		private bool setParamLdapBackupFrequency;
		private string paramLdapBackupMaxNumber;
		private bool setParamLdapBackupMaxNumber;
		private bool paramLogoffWhenRemoveSmartCard;
		private bool setParamLogoffWhenRemoveSmartCard;
		private bool paramDirectConnectForLocal;
		private bool setParamDirectConnectForLocal;
		private bool paramUseCompressionForLocal;
		private bool setParamUseCompressionForLocal;
		private bool paramUseDedupForLocal;
		private bool setParamUseDedupForLocal;
		private bool paramUseSslForLocal;
		private bool setParamUseSslForLocal;
		private bool paramUseSslForLocalProvisioning;
		private bool setParamUseSslForLocalProvisioning;
		private bool paramNameMapping;
		private bool setParamNameMapping;
		private bool paramSecureIdEnabled;
		private bool setParamSecureIdEnabled;
		private string paramSmartCardSetting;
		private bool setParamSmartCardSetting;
		private string paramTags;
		private bool setParamTags;
		private string paramPcoipBandwidthLimit;
		private bool setParamPcoipBandwidthLimit;
		/// <summary>
		/// Once true, this stays true for the rest of the pipeline, so a failure on one record
		/// skips every record after it.
		/// </summary>
		private bool ErrorReported = false;

		/// <summary>
		/// <para type="description">ID of connection server or security server to be updated.</para>
		/// </summary>
		[Parameter(
			ValueFromPipelineByPropertyName = true,
			HelpMessage = "ID of connection server or security server to be updated."
		)]
		public string Broker_id
		{
			// Only Broker_id binds by property name from the pipeline. Piping several servers
			// therefore applies the same other bound settings to each one.
			get { return paramBroker_id;  }
			set { paramBroker_id = value; setParamBroker_id = true; }
		}

		/// <summary>
		/// <para type="description">Bypass secure tunnel connection to desktop (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Bypass secure tunnel connection to desktop (connection server only)."
		)]
		public bool DirectConnect
		{
			get { return paramDirectConnect;  }
			set { paramDirectConnect = value; setParamDirectConnect = true; }
		}

		/// <summary>
		/// <para type="description">Bypass PCoIP Secure Gateway connection to desktop (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Bypass PCoIP Secure Gateway connection to desktop (connection server only)."
		)]
		public bool DirectPCoIP
		{
			get { return paramDirectPCoIP;  }
			set { paramDirectPCoIP = value; setParamDirectPCoIP = true; }
		}

		/// <summary>
		/// <para type="description">Clear node secret for RSA SecurID Authentication (connection server only).  When 'true', the node secret will be cleared, when 'false', no action will be taken.</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Clear node secret for RSA SecurID Authentication (connection server only). When 'true', the node secret will be cleared, when 'false', no action will be taken."
		)]
		public bool ClearNodeSecret
		{
			get { return paramClearNodeSecret;  }
			// Sent whenever it is bound, including false. This cmdlet does not drop the key when
			// the value is false.
			set { paramClearNodeSecret = value; setParamClearNodeSecret = true; }
		}

		/// <summary>
		/// <para type="description">External URL for accessing this server.  For example: https://myServer:myPort</para>
		/// </summary>
		[Parameter(
			HelpMessage = "External URL for accessing this server. For example: https://myServer:myPort"
		)]
		public string ExternalUrl
		{
			get { return paramExternalUrl;  }
			set { paramExternalUrl = value; setParamExternalUrl = true; }
		}

		/// <summary>
		/// <para type="description">External URL for PCoIP clients to access this server through the Secure Gateway.  For example: myServerIP:myPort</para>
		/// </summary>
		[Parameter(
			HelpMessage = "External URL for PCoIP clients to access this server through the Secure Gateway. For example: myServerIP:myPort"
		)]
		public string ExternalPCoIPUrl
		{
			get { return paramExternalPCoIPUrl;  }
			set { paramExternalPCoIPUrl = value; setParamExternalPCoIPUrl = true; }
		}

		/// <summary>
		/// <para type="description">Folder location for storage of LDAP backups (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Folder location for storage of LDAP backups (connection server only)."
		)]
		public string LdapBackupFolder
		{
			get { return paramLdapBackupFolder;  }
			set { paramLdapBackupFolder = value; setParamLdapBackupFolder = true; }
		}

		/// <summary>
		/// <para type="description">How often LDAP backups should be taken.  Can be one of: EveryHour, Every6Hour, Every12Hour, EveryDay, Every2Day, EveryWeek, Every2Week, Never.  (Connection server only.)</para>
		/// </summary>
		[Parameter(
			HelpMessage = "How often LDAP backups should be taken. Can be one of: EveryHour, Every6Hour, Every12Hour, EveryDay, Every2Day, EveryWeek, Every2Week, Never. (Connection server only.)"
		)]
		public string LdapBackupFrequency
		{
			get { return paramLdapBackupFrequency;  }
			set { paramLdapBackupFrequency = value; setParamLdapBackupFrequency = true; }
		}

		/// <summary>
		/// <para type="description">Maximum number of LDAP backups to be stored (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Maximum number of LDAP backups to be stored (connection server only)."
		)]
		public string LdapBackupMaxNumber
		{
			get { return paramLdapBackupMaxNumber;  }
			set { paramLdapBackupMaxNumber = value; setParamLdapBackupMaxNumber = true; }
		}

		/// <summary>
		/// <para type="description">Disconnect user sessions on smart card removal (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Disconnect user sessions on smart card removal (connection server only)."
		)]
		public bool LogoffWhenRemoveSmartCard
		{
			get { return paramLogoffWhenRemoveSmartCard;  }
			set { paramLogoffWhenRemoveSmartCard = value; setParamLogoffWhenRemoveSmartCard = true; }
		}

		/// <summary>
		/// <para type="description">Bypass secure tunnel for Local Desktop operations (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Bypass secure tunnel for Local Desktop operations (connection server only)."
		)]
		public bool DirectConnectForLocal
		{
			get { return paramDirectConnectForLocal;  }
			set { paramDirectConnectForLocal = value; setParamDirectConnectForLocal = true; }
		}

		/// <summary>
		/// <para type="description">Use compression for Local Desktop operations (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Use compression for Local Desktop operations (connection server only)."
		)]
		public bool UseCompressionForLocal
		{
			get { return paramUseCompressionForLocal;  }
			set { paramUseCompressionForLocal = value; setParamUseCompressionForLocal = true; }
		}

		/// <summary>
		/// <para type="description">Use deduplication for Local Desktop operations (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Use deduplication for Local Desktop operations (connection server only)."
		)]
		public bool UseDedupForLocal
		{
			get { return paramUseDedupForLocal;  }
			set { paramUseDedupForLocal = value; setParamUseDedupForLocal = true; }
		}

		/// <summary>
		/// <para type="description">Use SSL for Local Desktop operations (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Use SSL for Local Desktop operations (connection server only)."
		)]
		public bool UseSslForLocal
		{
			get { return paramUseSslForLocal;  }
			set { paramUseSslForLocal = value; setParamUseSslForLocal = true; }
		}

		/// <summary>
		/// <para type="description">Use SSL for Local Desktop provisioning (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Use SSL for Local Desktop provisioning (connection server only)."
		)]
		public bool UseSslForLocalProvisioning
		{
			get { return paramUseSslForLocalProvisioning;  }
			set { paramUseSslForLocalProvisioning = value; setParamUseSslForLocalProvisioning = true; }
		}

		/// <summary>
		/// <para type="description">Enforce SecurID and Windows user name matching (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Enforce SecurID and Windows user name matching (connection server only)."
		)]
		public bool NameMapping
		{
			get { return paramNameMapping;  }
			set { paramNameMapping = value; setParamNameMapping = true; }
		}

		/// <summary>
		/// <para type="description">Enable RSA SecurID 2-Factor Authentication (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Enable RSA SecurID 2-Factor Authentication (connection server only)."
		)]
		public bool SecureIdEnabled
		{
			get { return paramSecureIdEnabled;  }
			set { paramSecureIdEnabled = value; setParamSecureIdEnabled = true; }
		}

		/// <summary>
		/// <para type="description">Smart Card Authentication setting.  Can be 'Required', 'Optional', or 'Off' (connection server only).</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Smart Card Authentication setting. Can be 'Required', 'Optional', or 'Off' (connection server only)."
		)]
		public string SmartCardSetting
		{
			get { return paramSmartCardSetting;  }
			set { paramSmartCardSetting = value; setParamSmartCardSetting = true; }
		}

		/// <summary>
		/// <para type="description">Tags can be used to restrict which pools can be accessed through this connection server.  Separate tags with semicolon (;) or comma (,) characters. (Connection server only.)</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Tags can be used to restrict which pools can be accessed through this connection server. Separate tags with semicolon (;) or comma (,) characters. (Connection server only.)"
		)]
		public string Tags
		{
			get { return paramTags;  }
			set { paramTags = value; setParamTags = true; }
		}

		/// <summary>
		/// <para type="description">Per-session PCoIP connection bandwidth limit (Kbps; Connection server only.)</para>
		/// </summary>
		[Parameter(
			HelpMessage = "Per-session PCoIP connection bandwidth limit (Kbps; Connection server only.)"
		)]
		public string PcoipBandwidthLimit
		{
			get { return paramPcoipBandwidthLimit;  }
			set { paramPcoipBandwidthLimit = value; setParamPcoipBandwidthLimit = true; }
		}

		protected override void BeginProcessing()
		{
		}

		/// <summary>
		/// Builds the request bag from bound settings only, validates the bandwidth limit, and then
		/// sends. Nothing is sent if validation fails.
		/// </summary>
		protected override void ProcessRecord()
		{
			// Skips at once when an earlier record in the pipeline has failed.
			if (ErrorReported)
				return;

			PropertyBag requestBag = new PropertyBag();
			if (setParamBroker_id) {
				AddToBag(requestBag, "Broker_id", paramBroker_id);
				// Reset after use so a later pipeline record without its own Broker_id does not
				// reuse this one. All other flags stay set, so their values carry over to every
				// record.
				setParamBroker_id = false;
			}

			if (setParamDirectConnect) {
				AddToBag(requestBag, "DirectConnect", paramDirectConnect);
			}

			if (setParamDirectPCoIP) {
				AddToBag(requestBag, "DirectPCoIP", paramDirectPCoIP);
			}

			if (setParamClearNodeSecret) {
				AddToBag(requestBag, "ClearNodeSecret", paramClearNodeSecret);
			}

			if (setParamExternalUrl) {
				AddToBag(requestBag, "ExternalUrl", paramExternalUrl);
			}

			if (setParamExternalPCoIPUrl) {
				AddToBag(requestBag, "ExternalPCoIPUrl", paramExternalPCoIPUrl);
			}

			if (setParamLdapBackupFolder) {
				AddToBag(requestBag, "LdapBackupFolder", paramLdapBackupFolder);
			}

			if (setParamLdapBackupFrequency) {
				AddToBag(requestBag, "LdapBackupFrequency", paramLdapBackupFrequency);
			}

			// LdapBackupMaxNumber and LdapBackupFrequency are forwarded as raw text. Only the
			// bandwidth limit gets a numeric check below.
			if (setParamLdapBackupMaxNumber) {
				AddToBag(requestBag, "LdapBackupMaxNumber", paramLdapBackupMaxNumber);
			}

			if (setParamLogoffWhenRemoveSmartCard) {
				AddToBag(requestBag, "LogoffWhenRemoveSmartCard", paramLogoffWhenRemoveSmartCard);
			}

			if (setParamDirectConnectForLocal) {
				AddToBag(requestBag, "DirectConnectForLocal", paramDirectConnectForLocal);
			}

			if (setParamUseCompressionForLocal) {
				AddToBag(requestBag, "UseCompressionForLocal", paramUseCompressionForLocal);
			}

			if (setParamUseDedupForLocal) {
				AddToBag(requestBag, "UseDedupForLocal", paramUseDedupForLocal);
			}

			if (setParamUseSslForLocal) {
				AddToBag(requestBag, "UseSslForLocal", paramUseSslForLocal);
			}

			if (setParamUseSslForLocalProvisioning) {
				AddToBag(requestBag, "UseSslForLocalProvisioning", paramUseSslForLocalProvisioning);
			}

			if (setParamNameMapping) {
				AddToBag(requestBag, "NameMapping", paramNameMapping);
			}

			if (setParamSecureIdEnabled) {
				AddToBag(requestBag, "SecureIdEnabled", paramSecureIdEnabled);
			}

			if (setParamSmartCardSetting) {
				AddToBag(requestBag, "SmartCardSetting", paramSmartCardSetting);
			}

			// Tags go out as one string with the semicolons or commas left in place. No splitting
			// is done here.
			if (setParamTags) {
				AddToBag(requestBag, "Tags", paramTags);
			}

			if (setParamPcoipBandwidthLimit) {
				AddToBag(requestBag, "PcoipBandwidthLimit", paramPcoipBandwidthLimit);
			}
			// This check runs after every key is added but before the send. It reads the value
			// back from the bag and discards the result: "5000" passes, "5k" throws
			// FormatException, and "99999999999" throws OverflowException.
			try {
				System.Convert.ToInt32(requestBag.get("PcoipBandwidthLimit"));
			} catch (System.FormatException) {
				WriteError(new ErrorRecord(new System.Exception("Parameter 'PcoipBandwidthLimit=" + requestBag.get("PcoipBandwidthLimit") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
				ErrorReported = true;
				return;
			} catch (System.OverflowException) {
				WriteError(new ErrorRecord(new System.Exception("Parameter 'PcoipBandwidthLimit=" + requestBag.get("PcoipBandwidthLimit") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
				ErrorReported = true;
				return;
			}
			// The result of sendRequest doubles as the error flag, so a failed send also skips
			// every later record.
			ErrorReported = sendRequest("UpdateConnectionBroker", requestBag, Response);
			if (ErrorReported)
				return;
			// Runs only when the send succeeded, and labels the reported errors and warnings with
			// this operation's name.
			BatchErrorsAndWarnings(Response, "PowershellService::UpdateConnectionBroker");
		}
	}
}
