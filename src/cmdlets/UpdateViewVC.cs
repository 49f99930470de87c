using System.Management.Automation;
using System;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {

   /// <summary>Updates a vCenter server registration.</summary>
   /// <para type="description">Update the specified vCenter server entry with new information.</para>
   ///<NoCommand/>

   [Cmdlet("Update", "ViewVC")]
   public class UpdateViewVC : ViewCmdlet
   {

      /// <summary>The following is the definition of the input parameter "Vc_id".</summary>
      /// <para type="description">ID of vCenter server entry. Can be obtained from Get-ViewVC.</para>
      [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="ID of vCenter server entry. Can be obtained from Get-ViewVC.")]
      public string Vc_id {
         get { return paramVc_id; }
         set { paramVc_id = value; setParamVc_id = true; }
      }
      private string paramVc_id;
      private bool setParamVc_id;

      /// <summary>The following is the definition of the input parameter "ServerName".</summary>
      /// <para type="description">Server address of vCenter server.</para>
      [Parameter(HelpMessage="Server address of vCenter server.")]
      public string ServerName {
         get { return paramServerName; }
         set { paramServerName = value; setParamServerName = true; }
      }
      private string paramServerName;
      private bool setParamServerName;

      /// <summary>The following is the definition of the input parameter "Name".</summary>
      /// <para type="description">Server host name of vCenter server. Can be piped from PowerCLI.</para>
      [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="Server host name of vCenter server. Can be piped from PowerCLI.")]
      public string Name {
         get { return paramName; }
         set { paramName = value; setParamName = true; }
      }
      private string paramName;
      private bool setParamName;

      /// <summary>The following is the definition of the input parameter "Port".</summary>
      /// <para type="description">Port number for connection.</para>
      [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="Port number for connection.")]
      public string Port {
         get { return paramPort; }
         set { paramPort = value; setParamPort = true; }
      }
      private string paramPort;
      private bool setParamPort;

      /// <summary>The following is the definition of the input parameter "User".</summary>
      /// <para type="description">User name for vCenter connection. Can be piped from PowerCLI.</para>
      [Parameter(ValueFromPipelineByPropertyName=true, HelpMessage="User name for vCenter connection. Can be piped from PowerCLI.")]
      public string User {
         get { return paramUser; }
         set { paramUser = value; setParamUser = true; }
      }
      private string paramUser;
      private bool setParamUser;

      /// <summary>The following is the definition of the input parameter "UseSsl".</summary>
      /// <para type="description">Whether to connect using SSL.</para>
      [Parameter(HelpMessage="Whether to connect using SSL.")]
      public bool UseSsl {
         get { return paramUseSsl; }
         set { paramUseSsl = value; setParamUseSsl = true; }
      }
      private bool paramUseSsl;
      private bool setParamUseSsl;

      /// <summary>The following is the definition of the input parameter "Username".</summary>
      /// <para type="description">User name for vCenter connection.</para>
      [Parameter(HelpMessage="User name for vCenter connection.")]
      public string Username {
         get { return paramUsername; }
         set { paramUsername = value; setParamUsername = true; }
      }
      private string paramUsername;
      private bool setParamUsername;

      /// <summary>The following is the definition of the input parameter "Password".</summary>
      /// <para type="description">Password for vCenter connection. Cannot be piped from other cmdlets.</para>
      [Parameter(HelpMessage="Password for vCenter connection. Cannot be piped from other cmdlets.")]
      public string Password {
         get { return paramPassword; }
         set { paramPassword = value; setParamPassword = true; }
      }
      private string paramPassword;
      private bool setParamPassword;

      /// <summary>The following is the definition of the input parameter "Description".</summary>
      /// <para type="description">Long description for this vCenter server. Not visible in Admin UI.</para>
      [Parameter(HelpMessage="Long description for this vCenter server. Not visible in Admin UI.")]
      public string Description {
         get { return paramDescription; }
         set { paramDescription = value; setParamDescription = true; }
      }
      private string paramDescription;
      private bool setParamDescription;

      /// <summary>The following is the definition of the input parameter "DisplayName".</summary>
      /// <para type="description">Display name for this vCenter server. Not visible in Admin UI.</para>
      [Parameter(HelpMessage="Display name for this vCenter server. Not visible in Admin UI.")]
      public string DisplayName {
         get { return paramDisplayName; }
         set { paramDisplayName = value; setParamDisplayName = true; }
      }
      private string paramDisplayName;
      private bool setParamDisplayName;

      /// <summary>The following is the definition of the input parameter "CreateRampFactor".</summary>
      /// <para type="description">Max concurrent provisioning operations.</para>
      [Parameter(HelpMessage="Max concurrent provisioning operations.")]
      public string CreateRampFactor {
         get { return paramCreateRampFactor; }
         set { paramCreateRampFactor = value; setParamCreateRampFactor = true; }
      }
      private string paramCreateRampFactor;
      private bool setParamCreateRampFactor;

      /// <summary>The following is the definition of the input parameter "DeleteRampFactor".</summary>
      /// <para type="description">Max concurrent power operations.</para>
      [Parameter(HelpMessage="Max concurrent power operations.")]
      public string DeleteRampFactor {
         get { return paramDeleteRampFactor; }
         set { paramDeleteRampFactor = value; setParamDeleteRampFactor = true; }
      }
      private string paramDeleteRampFactor;
      private bool setParamDeleteRampFactor;

      /// <summary>The following is the definition of the input parameter "UseComposer".</summary>
      /// <para type="description">Enable View Composer for this vCenter server.</para>
      [Parameter(HelpMessage="Enable View Composer for this vCenter server.")]
      public bool UseComposer {
         get { return paramUseComposer; }
         set { paramUseComposer = value; setParamUseComposer = true; }
      }
      private bool paramUseComposer;
      private bool setParamUseComposer;

      /// <summary>The following is the definition of the input parameter "UseComposerSsl".</summary>
      /// <para type="description">Whether to use SSL for connection to the View Composer service.</para>
      [Parameter(HelpMessage="Whether to use SSL for connection to the View Composer service.")]
      public bool UseComposerSsl {
         get { return paramUseComposerSsl; }
         set { paramUseComposerSsl = value; setParamUseComposerSsl = true; }
      }
      private bool paramUseComposerSsl;
      private bool setParamUseComposerSsl;

      /// <summary>The following is the definition of the input parameter "ComposerPort".</summary>
      /// <para type="description">Port for connection to View Composer service.</para>
      [Parameter(HelpMessage="Port for connection to View Composer service.")]
      public string ComposerPort {
         get { return paramComposerPort; }
         set { paramComposerPort = value; setParamComposerPort = true; }
      }
      private string paramComposerPort;
      private bool setParamComposerPort;

      /// <summary>The following is the definition of the input parameter "UseSpaceReclamation".</summary>
      /// <para type="description">Whether to allow space reclamation operations.</para>
      [Parameter(HelpMessage="Whether to allow space reclamation operations.")]
      public bool UseSpaceReclamation {
         get { return paramUseSpaceReclamation; }
         set { paramUseSpaceReclamation = value; setParamUseSpaceReclamation = true; }
      }
      private bool paramUseSpaceReclamation;
      private bool setParamUseSpaceReclamation;

      /// <summary>PowerShell supports the notion of a Begin, Process, and End. Because we are chunking requests instead of being stream-oriented, we need only send the constructed BeginProcessing</summary>
      protected override void BeginProcessing()
      {
      }

      /// <summary>Overload ProcessRecord to send the request to the service host. Collect the response from the service host and batch all the output items for the End{} processing.</summary>
      protected override void ProcessRecord()
      {
         if (ErrorReported) {
            return;
         }

         // Only parameters whose flag is set are added. Flags are cleared only for Vc_id, Name,
         // Port and User, which can be bound from each piped object. The rest are bound once from
         // the command line and so go out with every record.
         PropertyBag PSBoundParametersBag = new PropertyBag();
         if (setParamVc_id) {
            AddToBag(PSBoundParametersBag, "Vc_id", paramVc_id);
            setParamVc_id = false;
         }
         if (setParamServerName) {
            AddToBag(PSBoundParametersBag, "ServerName", paramServerName);
         }
         if (setParamName) {
            AddToBag(PSBoundParametersBag, "Name", paramName);
            setParamName = false;
         }
         if (setParamPort) {
            AddToBag(PSBoundParametersBag, "Port", paramPort);
            setParamPort = false;
         }
         // Port is checked to parse as an Int32 before the request, but it is still sent as the
         // original string. For example, "443" passes, "443a" throws FormatException and
         // "4294967296" throws OverflowException. If Port is not in this record's bag and get
         // yields null, Convert.ToInt32 returns 0 and nothing is reported.
         try {
            Convert.ToInt32(PSBoundParametersBag.get("Port"));
         } catch (FormatException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'Port=" + PSBoundParametersBag.get("Port") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            // Returning ends this record before any request is sent, and ErrorReported makes every
            // later record return at once.
            return;
         } catch (OverflowException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'Port=" + PSBoundParametersBag.get("Port") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamUser) {
            AddToBag(PSBoundParametersBag, "User", paramUser);
            setParamUser = false;
         }
         if (setParamUseSsl) {
            AddToBag(PSBoundParametersBag, "UseSsl", paramUseSsl);
         }
         if (setParamUsername) {
            AddToBag(PSBoundParametersBag, "Username", paramUsername);
         }
         if (setParamPassword) {
            AddToBag(PSBoundParametersBag, "Password", paramPassword);
         }
         // This checks the field, not the bag, so a Description bound once on the command line is
         // checked on every record. The limit is 1024 characters here and 256 for DisplayName
         // below.
         if (paramDescription != null && paramDescription.Length > 1024) {
            WriteError(new ErrorRecord(new Exception("Parameter 'Description' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamDescription) {
            AddToBag(PSBoundParametersBag, "Description", paramDescription);
         }
         if (paramDisplayName != null && paramDisplayName.Length > 256) {
            WriteError(new ErrorRecord(new Exception("Parameter 'DisplayName' exceeds the specified maximum length."), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamDisplayName) {
            AddToBag(PSBoundParametersBag, "DisplayName", paramDisplayName);
         }
         if (setParamCreateRampFactor) {
            AddToBag(PSBoundParametersBag, "CreateRampFactor", paramCreateRampFactor);
         }
         // CreateRampFactor is checked only after it is added. Its flag is never cleared, so a
         // command-line value is parsed again on every record.
         try {
            Convert.ToInt32(PSBoundParametersBag.get("CreateRampFactor"));
         } catch (FormatException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'CreateRampFactor=" + PSBoundParametersBag.get("CreateRampFactor") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         } catch (OverflowException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'CreateRampFactor=" + PSBoundParametersBag.get("CreateRampFactor") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamDeleteRampFactor) {
            AddToBag(PSBoundParametersBag, "DeleteRampFactor", paramDeleteRampFactor);
         }
         // Same parse check as CreateRampFactor. A failure here also stops the record before the
         // composer settings are added.
         try {
            Convert.ToInt32(PSBoundParametersBag.get("DeleteRampFactor"));
         } catch (FormatException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'DeleteRampFactor=" + PSBoundParametersBag.get("DeleteRampFactor") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         } catch (OverflowException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'DeleteRampFactor=" + PSBoundParametersBag.get("DeleteRampFactor") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamUseComposer) {
            AddToBag(PSBoundParametersBag, "UseComposer", paramUseComposer);
         }
         if (setParamUseComposerSsl) {
            AddToBag(PSBoundParametersBag, "UseComposerSsl", paramUseComposerSsl);
         }
         if (setParamComposerPort) {
            AddToBag(PSBoundParametersBag, "ComposerPort", paramComposerPort);
         }
         // Same parse check. A ComposerPort that parses is still sent as the string it was given.
         try {
            Convert.ToInt32(PSBoundParametersBag.get("ComposerPort"));
         } catch (FormatException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'ComposerPort=" + PSBoundParametersBag.get("ComposerPort") + "' contains non-numeric characters"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         } catch (OverflowException) {
            WriteError(new ErrorRecord(new Exception("Parameter 'ComposerPort=" + PSBoundParametersBag.get("ComposerPort") + "' is too large or too small for an Int32"), "Invalid argument", ErrorCategory.InvalidArgument, this));
            ErrorReported = true;
            return;
         }
         if (setParamUseSpaceReclamation) {
            AddToBag(PSBoundParametersBag, "UseSpaceReclamation", paramUseSpaceReclamation);
         }


         // A true result from sendRequest is stored as ErrorReported. The response is then not
         // batched and all later records are skipped.
         ErrorReported = sendRequest("UpdateViewVC", PSBoundParametersBag, this.Response);
         if (ErrorReported) {
            return;
         }

         BatchErrorsAndWarnings(Response, "PowershellService::UpdateViewVC");
      }

      /// <summary>
      /// Set by the checks above or by sendRequest. Because ProcessRecord returns before
      /// sendRequest once it is true, it stays true for the rest of the invocation.
      /// </summary>
      private bool ErrorReported;

      /// <summary>
      /// One response bag, passed to the request of every record in this invocation.
      /// </summary>
      private PropertyBag Response = new PropertyBag();
   }

} // end namespace evteto.view.powershell.cmdlets
