/*
 * Changes selected global settings on the service, sending only the parameters the user supplied.
 * Each property setter raises its own flag, and ProcessRecord copies the flagged values into one
 * request. It then checks that ForcedLogoffAfter and WidgetPolling parse as 32-bit integers, and
 * only after that sends the request. A failed check writes an InvalidArgument error and returns
 * before anything is sent, so the service never receives part of the update.
 */
using System;
using System.Management.Automation;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   [Cmdlet(VerbsData.Update, "GlobalSetting")]
    public class UpdateGlobalSetting : ViewCmdlet {
      /// <summary>
      /// Numeric settings are taken as strings and sent as given. Only ForcedLogoffAfter and
      /// WidgetPolling are checked for being numeric, so a SessionTimeout such as 'abc' is passed
      /// through.
      /// </summary>
      [Parameter(HelpMessage="Session timeout in minutes.")]
      public string SessionTimeout { 
         get { return paramSessionTimeout; } 
         set { paramSessionTimeout = value; setParamSessionTimeout = true; }
      }
      private string paramSessionTimeout;
      private bool setParamSessionTimeout = false;
      

      /// <summary>
      /// Boolean settings need their own flag because the field's default of false cannot show
      /// whether the user passed $false or nothing.
      /// </summary>
      [Parameter(HelpMessage="Whether to use SSL for client connections. SSL is used if true.")]
      public bool UseSslClient { 
         get { return paramUseSslClient; } 
         set { paramUseSslClient = value; setParamUseSslClient = true; }
      }
      private bool paramUseSslClient;
      private bool setParamUseSslClient = false;
      

      /// <summary>
      /// The restart note in the help text does not change how this value is sent; it goes into the
      /// request like any other flagged setting.
      /// </summary>
      [Parameter(HelpMessage="Whether to reauthenticate after network interruption (this change takes effect after server restart).")]
      public bool ReauthenticateOnInterrupt { 
         get { return paramReauthenticateOnInterrupt; } 
         set { paramReauthenticateOnInterrupt = value; setParamReauthenticateOnInterrupt = true; }
      }
      private bool paramReauthenticateOnInterrupt;
      private bool setParamReauthenticateOnInterrupt = false;
      

      /// <summary>
      /// The value is sent as given and is not compared against the listed modes.
      /// </summary>
      [Parameter(HelpMessage="Message security mode. 'DISABLED', 'MIXED', 'ENABLED', or 'ENHANCED'.")]
      public string MessageSecurityMode { 
         get { return paramMessageSecurityMode; } 
         set { paramMessageSecurityMode = value; setParamMessageSecurityMode = true; }
      }
      private string paramMessageSecurityMode;
      private bool setParamMessageSecurityMode = false;
      

      [Parameter(HelpMessage="Whether to display a pre-login message. If true, a message will be displayed.")]
      public bool DisplayPreLogin { 
         get { return paramDisplayPreLogin; } 
         set { paramDisplayPreLogin = value; setParamDisplayPreLogin = true; }
      }
      private bool paramDisplayPreLogin;
      private bool setParamDisplayPreLogin = false;
      

      [Parameter(HelpMessage="Content of pre-login message.")]
      public string PreLoginMessage { 
         get { return paramPreLoginMessage; } 
         set { paramPreLoginMessage = value; setParamPreLoginMessage = true; }
      }
      private string paramPreLoginMessage;
      private bool setParamPreLoginMessage = false;
      

      [Parameter(HelpMessage="Whether to display a warning before a forced logoff. If true, a warning will be displayed.")]
      public bool DisplayLogoffWarning { 
         get { return paramDisplayLogoffWarning; } 
         set { paramDisplayLogoffWarning = value; setParamDisplayLogoffWarning = true; }
      }
      private bool paramDisplayLogoffWarning;
      private bool setParamDisplayLogoffWarning = false;
      

      [Parameter(HelpMessage="After warning is shown, time to wait before logging off (in minutes).")]
      public string ForcedLogoffAfter { 
         get { return paramForcedLogoffAfter; } 
         set { paramForcedLogoffAfter = value; setParamForcedLogoffAfter = true; }
      }
      private string paramForcedLogoffAfter;
      private bool setParamForcedLogoffAfter = false;
      

      [Parameter(HelpMessage="Warning message before forced logoff.")]
      public string ForcedLogoffMessage { 
         get { return paramForcedLogoffMessage; } 
         set { paramForcedLogoffMessage = value; setParamForcedLogoffMessage = true; }
      }
      private string paramForcedLogoffMessage;
      private bool setParamForcedLogoffMessage = false;
      

      [Parameter(HelpMessage="Whether automatic status updates in View Administrator are enabled (1) or not (0).")]
      public string WidgetPolling { 
         get { return paramWidgetPolling; } 
         set { paramWidgetPolling = value; setParamWidgetPolling = true; }
      }
      private string paramWidgetPolling;
      private bool setParamWidgetPolling = false;
      

      /// <summary>
      /// This is set by a failed integer check or by sendRequest returning true, and later
      /// ProcessRecord calls then do nothing.
      /// </summary>
      private bool ErrorReported = false;

      private PropertyBag Response = new PropertyBag();
      
      protected override void BeginProcessing() {
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }
         PropertyBag request = new PropertyBag();
      
         // Each flagged value is added and its flag cleared, so omitted settings stay absent from
         // the request.
         if (setParamSessionTimeout ) {
            AddToBag(request, "SessionTimeout", paramSessionTimeout);
            setParamSessionTimeout = false;
         }
         if (setParamUseSslClient ) {
            AddToBag(request, "UseSslClient", paramUseSslClient);
            setParamUseSslClient = false;
         }
         if (setParamReauthenticateOnInterrupt ) {
            AddToBag(request, "ReauthenticateOnInterrupt", paramReauthenticateOnInterrupt);
            setParamReauthenticateOnInterrupt = false;
         }
         if (setParamMessageSecurityMode ) {
            AddToBag(request, "MessageSecurityMode", paramMessageSecurityMode);
            setParamMessageSecurityMode = false;
         }
         if (setParamDisplayPreLogin ) {
            AddToBag(request, "DisplayPreLogin", paramDisplayPreLogin);
            setParamDisplayPreLogin = false;
         }
         if (setParamPreLoginMessage ) {
            AddToBag(request, "PreLoginMessage", paramPreLoginMessage);
            setParamPreLoginMessage = false;
         }
         if (setParamDisplayLogoffWarning ) {
            AddToBag(request, "DisplayLogoffWarning", paramDisplayLogoffWarning);
            setParamDisplayLogoffWarning = false;
         }
         if (setParamForcedLogoffAfter ) {
            AddToBag(request, "ForcedLogoffAfter", paramForcedLogoffAfter);
            setParamForcedLogoffAfter = false;
         }
         // The check reads the value back from the request, so it runs whether or not
         // -ForcedLogoffAfter was given. The parsed number is discarded, and the original string
         // is what gets sent. For example, '15' passes and '15m' throws FormatException.
         // '3000000000' is above Int32.MaxValue (2147483647) and throws OverflowException.
         try {
            Convert.ToInt32(request.get("ForcedLogoffAfter"));
         } catch (FormatException) {
            WriteError(new ErrorRecord(
               new Exception("Parameter 'ForcedLogoffAfter=" + request.get("ForcedLogoffAfter") + "' contains non-numeric characters"), 
               "Invalid argument", 
               ErrorCategory.InvalidArgument, 
               this));
            // Returning here leaves the later settings unadded and the request unsent.
            // ErrorReported also blocks any later call.
            ErrorReported = true;
            return;
         } catch (OverflowException) {
            WriteError(new ErrorRecord(
               new Exception("Parameter 'ForcedLogoffAfter=" + request.get("ForcedLogoffAfter") + "' is too large or too small for an Int32"), 
               "Invalid argument", 
               ErrorCategory.InvalidArgument, 
               this));
            ErrorReported = true;
            return;
         }
         // These settings are added only after the ForcedLogoffAfter check, so a failed check
         // leaves their flags still set.
         if (setParamForcedLogoffMessage ) {
            AddToBag(request, "ForcedLogoffMessage", paramForcedLogoffMessage);
            setParamForcedLogoffMessage = false;
         }
         if (setParamWidgetPolling ) {
            AddToBag(request, "WidgetPolling", paramWidgetPolling);
            setParamWidgetPolling = false;
         }
         // The same check applies to WidgetPolling, whose help text asks for 1 or 0. Any Int32,
         // such as 5, still passes here.
         try {
            Convert.ToInt32(request.get("WidgetPolling"));
         } catch (FormatException) {
            WriteError(new ErrorRecord(
               new Exception("Parameter 'WidgetPolling=" + request.get("WidgetPolling") + "' contains non-numeric characters"), 
               "Invalid argument", 
               ErrorCategory.InvalidArgument, 
               this));
            ErrorReported = true;
            return;
         } catch (OverflowException) {
            WriteError(new ErrorRecord(
               new Exception("Parameter 'WidgetPolling=" + request.get("WidgetPolling") + "' is too large or too small for an Int32"), 
               "Invalid argument", 
               ErrorCategory.InvalidArgument, 
               this));
            ErrorReported = true;
            return;
         }
         // This is reached only when both checks pass. A true result means the send failed and
         // skips BatchErrorsAndWarnings.
         ErrorReported = sendRequest("UpdateGlobalSetting", request, Response);
      
         if (ErrorReported) {
            return;
         }
         //traverse request and response
         BatchErrorsAndWarnings(Response, "PowershellService::UpdateGlobalSetting");
      }
   }
}
