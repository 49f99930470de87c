/*
 * Reads the service's global settings and writes them as a single GlobalSetting object. The
 * request is sent inside ProcessRecord rather than BeginProcessing, so each ProcessRecord call
 * queries the service again. The reply's top-level values are then copied one by one into note
 * properties.
 */
using System.Management.Automation;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using evteto.view.mfw;

namespace evteto.view.powershell.cmdlets {
   [Cmdlet(VerbsCommon.Get, "GlobalSetting")]
    public class GetGlobalSetting : ViewCmdlet {
      

      private bool ErrorReported = false;

      private PropertyBag Response = new PropertyBag();
      
      protected override void BeginProcessing() {
      }

      protected override void ProcessRecord() {
         if (ErrorReported) {
            return;
         }
         PropertyBag request = new PropertyBag();
 
         // No parameters are sent. A true result signals failure and skips the output.
         ErrorReported = sendRequest("GetGlobalSetting", request, Response);
         if (ErrorReported) {
            return;
         }
         //traverse request and response
         BatchErrorsAndWarnings(Response, "PowershellService::GetGlobalSetting");
      
         PSObject output1 = PSObject.AsPSObject(new GlobalSetting());
         
         // Each property takes its reply key as its name. These are the same names
         // Update-GlobalSetting uses for its parameters, so a value read here maps straight onto
         // the parameter that changes it.
         output1.Properties.Add(new PSNoteProperty("SessionTimeout", Response.get("SessionTimeout")));
         output1.Properties.Add(new PSNoteProperty("UseSslClient", Response.get("UseSslClient")));
         output1.Properties.Add(new PSNoteProperty("ReauthenticateOnInterrupt", Response.get("ReauthenticateOnInterrupt")));
         output1.Properties.Add(new PSNoteProperty("MessageSecurityMode", Response.get("MessageSecurityMode")));
         output1.Properties.Add(new PSNoteProperty("DisplayPreLogin", Response.get("DisplayPreLogin")));
         output1.Properties.Add(new PSNoteProperty("PreLoginMessage", Response.get("PreLoginMessage")));
         output1.Properties.Add(new PSNoteProperty("DisplayLogoffWarning", Response.get("DisplayLogoffWarning")));
         output1.Properties.Add(new PSNoteProperty("ForcedLogoffAfter", Response.get("ForcedLogoffAfter")));
         output1.Properties.Add(new PSNoteProperty("ForcedLogoffMessage", Response.get("ForcedLogoffMessage")));
         output1.Properties.Add(new PSNoteProperty("WidgetPolling", Response.get("WidgetPolling")));
         //for each GlobalSetting
         WriteObject(output1);
      }
   }
}
