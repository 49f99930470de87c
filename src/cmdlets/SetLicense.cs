/*
 * Sends a new license key to the service. The request is built and sent in ProcessRecord and
 * includes the key only when the user bound one. The reply goes to BatchErrorsAndWarnings, and
 * this cmdlet writes no object itself.
 */
using System.Management.Automation;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   [Cmdlet(VerbsCommon.Set, "License")]
    public class SetLicense : ViewCmdlet {
      [Parameter(HelpMessage="New View license key (replaces any previously configured key if valid).")]
      public string Key { 
         get { return paramKey; } 
         set { paramKey = value; setParamKey = true; }
      }
      private string paramKey;
      private bool setParamKey = false;
      

      private bool ErrorReported = false;

      private PropertyBag Response = new PropertyBag();
      
      protected override void BeginProcessing() {
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }
         PropertyBag request = new PropertyBag();
      
         // Without -Key, the request goes out empty rather than carrying a null key. The flag is
         // cleared so that a later call sends the key only if it is bound again.
         if (setParamKey ) {
            AddToBag(request, "Key", paramKey);
            setParamKey = false;
         }
         ErrorReported = sendRequest("SetLicense", request, Response);
      
         if (ErrorReported) {
            return;
         }
         //traverse request and response
         BatchErrorsAndWarnings(Response, "PowershellService::SetLicense");
      }
   }
}
